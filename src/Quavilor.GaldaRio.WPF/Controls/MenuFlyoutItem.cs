/*
 * A menu item that places its submenu popup beside itself and scales and fades that popup in and
 * out. OnApplyTemplate hooks the template's "Popup" part to a custom placement callback. That
 * callback compares this item's screen X with its MenuFlyout or MenuFlyoutItem parent's to choose
 * which side to try first, offsetting by fixed widths scaled for DPI. The SubmenuOpened and
 * SubmenuClosed handlers find the template's "SubMenuPopupGrid" and either animate it or set its
 * final values directly, as UISettingsWrapper.Instance.AnimationsEnabled decides. A KeyDown
 * handler makes Space either click an item or open its submenu.
 */
using Quavilor.GaldaRio.WPF.Util;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Quavilor.GaldaRio.WPF.Controls
{
    public class MenuFlyoutItem : System.Windows.Controls.MenuItem
    {
        /// <summary>
        /// These widths sum to 21 and are multiplied by DpiScaleX to pull the submenu back over the
        /// item horizontally; the shadow width alone, times DpiScaleY, lifts it upward.
        /// </summary>
        private const double _dropShadowWidth = 8.0;
        private const double _popupOverlapWidth = 12.0;
        private const double _borderThickness = 1.0;

        public MenuFlyoutItem()
        {
            // SubmenuOpened and SubmenuClosed bubble, so these handlers also receive events raised
            // by nested items; the handlers filter on Source.
            KeyDown += MenuFlyoutItem_KeyDown;
            SubmenuOpened += MenuFlyoutItem_SubmenuOpened;
            SubmenuClosed += MenuFlyoutItem_SubmenuClosed;
        }

        internal bool IsTextTrimmed { get; set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // If the template has no Popup part, no custom placement is installed and the popup
            // keeps whatever placement its template gives it.
            if (!(GetTemplateChild("Popup") is Popup popup))
                return;

            // The callback is consulted only when the template's Popup has Placement set to
            // Custom, which this code does not set itself.
            popup.CustomPopupPlacementCallback = GetMenuFlyoutPlacement;
        }

        /// <summary>
        /// Returns two candidate positions relative to this item; the Popup tries them in order and
        /// uses the first that fits on screen, so entry one is the preferred side and entry two the
        /// fallback.
        /// </summary>
        private CustomPopupPlacement[] GetMenuFlyoutPlacement(Size popupSize, Size targetSize, Point offset)
        {
            try
            {
                var dpiScale = VisualTreeHelper.GetDpi(this);

                // Example: item's left edge at screen X 340 and parent's at 300 gives false, so
                // the right-side point comes first and the left side is the fallback.
                if (ShouldPopupLocatedOnLeft())
                {
                    return new[]
                    {
                        new CustomPopupPlacement(GetLeftPopupPoint(popupSize.Width, dpiScale), PopupPrimaryAxis.None),
                        new CustomPopupPlacement(GetRightPopupPoint(targetSize.Width, dpiScale), PopupPrimaryAxis.None)
                    };
                }

                return new[]
                {
                    new CustomPopupPlacement(GetRightPopupPoint(targetSize.Width, dpiScale), PopupPrimaryAxis.None),
                    new CustomPopupPlacement(GetLeftPopupPoint(popupSize.Width, dpiScale), PopupPrimaryAxis.None)
                };
            }
            catch (Exception)
            {
                // Any exception, including the deliberate ones thrown when no side can be told or
                // the parent type is not accepted, yields one default placement: point (0,0) with
                // PopupPrimaryAxis.None.
                return new CustomPopupPlacement[1];
            }
        }

        /// <summary>
        /// True when this item's top-left corner lies further left on screen than its parent's.
        /// Equal positions throw, as does an unaccepted parent, so every caller must catch.
        /// </summary>
        private bool ShouldPopupLocatedOnLeft()
        {
            var currentPoint = GetCurrentPointX();
            var parentPoint = GetParentPointX();

            // Exact double equality, so even a tiny difference still picks a side.
            if (currentPoint == parentPoint)
                throw new Exception();

            return currentPoint < parentPoint;
        }

        /// <summary>
        /// The corner next to the parent item: top-right when the submenu is on the left, else
        /// top-left, also when ShouldPopupLocatedOnLeft throws because it can tell no side.
        /// </summary>
        private Point GetSubPopupRenderTransformOrigin()
        {
            try
            {
                return ShouldPopupLocatedOnLeft() ? new Point(1, 0) : new Point(0, 0);
            }
            catch (Exception)
            {
                return new Point(0, 0);
            }
        }

        private double GetCurrentPointX()
        {
            return this.PointToScreen(new Point(0, 0)).X;
        }

        private double GetParentPointX()
        {
            // Parent is the logical parent; anything other than a MenuFlyout or a MenuFlyoutItem
            // throws, which sends the callers to their fallbacks.
            if (Parent is MenuFlyout menuFlyout)
            {
                return menuFlyout.PointToScreen(new Point(0, 0)).X;
            }

            if (Parent is MenuFlyoutItem menuItem)
            {
                return menuItem.PointToScreen(new Point(0, 0)).X;
            }

            throw new Exception();
        }

        /// <summary>
        /// Puts the popup's left edge popupWidth to the left of the item, then shifts it right by
        /// the scaled fixed widths. With animations on, the width is divided by 0.8 first: 200
        /// becomes 250, and at DPI scale 1.0 the point is (-250 + 21, -8) = (-229, -8).
        /// </summary>
        private Point GetLeftPopupPoint(double popupWidth, DpiScale dpiScale)
        {
            if (UISettingsWrapper.Instance.AnimationsEnabled)
            {
                popupWidth /= 0.8;
            }

            return new Point(-popupWidth + ((MenuFlyoutItem._popupOverlapWidth + MenuFlyoutItem._dropShadowWidth + MenuFlyoutItem._borderThickness) * dpiScale.DpiScaleX),
                -MenuFlyoutItem._dropShadowWidth * dpiScale.DpiScaleY);
        }

        /// <summary>
        /// Starts at the item's right edge and pulls back by the same 21 scaled units: targetWidth
        /// 150 at DPI scale 1.5 gives (150 - 31.5, -12) = (118.5, -12).
        /// </summary>
        private Point GetRightPopupPoint(double targetWidth, DpiScale dpiScale)
        {
            return new Point(targetWidth - ((MenuFlyoutItem._popupOverlapWidth + MenuFlyoutItem._dropShadowWidth + MenuFlyoutItem._borderThickness) * dpiScale.DpiScaleX),
                -MenuFlyoutItem._dropShadowWidth * dpiScale.DpiScaleY);
        }

        private void ShowSubPopup()
        {
            // FindName searches this item's applied template; without a SubMenuPopupGrid part
            // nothing is shown or animated.
            if (!(Template.FindName("SubMenuPopupGrid", this) is Grid subMenuPopupGrid))
                return;

            if (UISettingsWrapper.Instance.AnimationsEnabled)
            {
                ShowSubPopupWithAnimation(subMenuPopupGrid);
            }
            else
            {
                ShowSubPopupWithoutAnimation(subMenuPopupGrid);
            }
        }

        private void ShowSubPopupWithAnimation(Grid subMenuPopupGrid)
        {
            // The grid starts at 80% size and grows to full size about the corner next to the
            // parent. The scale and opacity animations start together, so the 150 ms fade ends
            // well before the 350 ms scale.
            subMenuPopupGrid.RenderTransform = new ScaleTransform(0.8, 0.8);
            subMenuPopupGrid.RenderTransformOrigin = GetSubPopupRenderTransformOrigin();

            // The single spline key frame runs from the transform's current value, 0.8, to 1.0,
            // eased by the KeySpline's cubic Bezier control points.
            var xAnimation = new DoubleAnimationUsingKeyFrames();
            xAnimation.KeyFrames.Add(
                new SplineDoubleKeyFrame(
                    1.0,
                    KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(350)),
                    new KeySpline(0.22, 0.25, 0, 1)
                )
            );
            // The animation is started on the freshly created transform, so any scale animation on
            // the replaced transform no longer affects the grid.
            subMenuPopupGrid.RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, xAnimation);

            var yAnimation = new DoubleAnimationUsingKeyFrames();
            yAnimation.KeyFrames.Add(
                new SplineDoubleKeyFrame(
                    1.0,
                    KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(350)),
                    new KeySpline(0.22, 0.25, 0, 1)
                )
            );
            subMenuPopupGrid.RenderTransform.BeginAnimation(ScaleTransform.ScaleYProperty, yAnimation);

            var opacityAnimation = new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(150));
            // With the default HoldEnd fill, opacity stays at 1 after this ends and overrides the
            // local Opacity value until the animation is replaced or removed.
            subMenuPopupGrid.BeginAnimation(OpacityProperty, opacityAnimation);
        }

        private void ShowSubPopupWithoutAnimation(Grid subMenuPopupGrid)
        {
            subMenuPopupGrid.RenderTransform = new ScaleTransform(1, 1);
            subMenuPopupGrid.RenderTransformOrigin = GetSubPopupRenderTransformOrigin();
            // Passing null removes any opacity animation still held by an earlier show or hide;
            // without this, that held value would keep overriding the Opacity set next.
            subMenuPopupGrid.BeginAnimation(OpacityProperty, null);
            subMenuPopupGrid.Opacity = 1;
        }

        /// <summary>
        /// Takes the grid the SubmenuClosed handler has already found.
        /// </summary>
        private void HideSubPopup(Grid subMenuPopupGrid)
        {
            if (UISettingsWrapper.Instance.AnimationsEnabled)
            {
                HideSubPopupWithAnimation(subMenuPopupGrid);
            }
            else
            {
                HideSubPopupWithoutAnimation(subMenuPopupGrid);
            }
        }

        private void HideSubPopupWithAnimation(Grid subMenuPopupGrid)
        {
            // Starts from a new full-size transform and shrinks to 80% over 250 ms while fading
            // out over 150 ms. RenderTransformOrigin keeps the value set on open, so the grid
            // shrinks toward the same corner.
            subMenuPopupGrid.RenderTransform = new ScaleTransform(1, 1);

            var xAnimation = new DoubleAnimationUsingKeyFrames();
            xAnimation.KeyFrames.Add(
                new SplineDoubleKeyFrame(
                    0.8,
                    KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(250)),
                    new KeySpline(0.33, 0.0, 0.2, 1.0)
                )
            );
            subMenuPopupGrid.RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, xAnimation);

            var yAnimation = new DoubleAnimationUsingKeyFrames();
            yAnimation.KeyFrames.Add(
                new SplineDoubleKeyFrame(
                    0.8,
                    KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(250)),
                    new KeySpline(0.33, 0.0, 0.2, 1.0)
                )
            );
            subMenuPopupGrid.RenderTransform.BeginAnimation(ScaleTransform.ScaleYProperty, yAnimation);

            var opacityAnimation = new DoubleAnimation(1, 0, TimeSpan.FromMilliseconds(150));
            subMenuPopupGrid.BeginAnimation(OpacityProperty, opacityAnimation);
        }

        private void HideSubPopupWithoutAnimation(Grid subMenuPopupGrid)
        {
            // Sets the end state the animated hide reaches, 80% scale and zero opacity, after
            // removing any held opacity animation.
            subMenuPopupGrid.RenderTransform = new ScaleTransform(0.8, 0.8);
            subMenuPopupGrid.BeginAnimation(OpacityProperty, null);
            subMenuPopupGrid.Opacity = 0;
        }

        /// <summary>
        /// Space on TopLevelItem or SubmenuItem, roles without child items, raises the item's
        /// click. On a header role it opens the submenu and focuses the first child, but only if
        /// that child is a MenuFlyoutItem. Other keys pass through.
        /// </summary>
        private void MenuFlyoutItem_KeyDown(object sender, KeyEventArgs e)
        {
            if (e is null)
                return;

            if (e.Key == Key.Space)
            {
                if (Role == MenuItemRole.TopLevelItem || Role == MenuItemRole.SubmenuItem)
                {
                    OnClick();
                }
                else
                {
                    IsSubmenuOpen = true;

                    if (Items != null && Items.Count > 0 && Items[0] is MenuFlyoutItem menuItem)
                        menuItem.Focus();
                }

                // Marking the event handled stops it from routing further once Space has been
                // acted on.
                e.Handled = true;
            }
        }

        private void MenuFlyoutItem_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            // Events bubbling up from nested items fail this Source check, so each item animates
            // only its own submenu. A null argument skips the check.
            if (e != null && this != e.Source)
                return;

            ShowSubPopup();
        }

        private void MenuFlyoutItem_SubmenuClosed(object sender, RoutedEventArgs e)
        {
            if (e != null && this != e.Source)
                return;

            // Closing with no SubMenuPopupGrid in the template leaves nothing to hide.
            if (!(Template.FindName("SubMenuPopupGrid", this) is Grid subMenuPopupGrid))
                return;

            HideSubPopup(subMenuPopupGrid);
        }
    }
}

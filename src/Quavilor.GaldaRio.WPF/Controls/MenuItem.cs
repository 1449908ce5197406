/*
 * A context-menu item that positions its submenu popup beside itself and scales and fades that
 * popup in and out. OnApplyTemplate gives the template's "Popup" part a custom placement callback.
 * That callback compares this item's screen X with its ContextMenu or MenuItem parent's to choose
 * which side to try first, offsetting by fixed widths scaled for DPI. SubmenuOpened and
 * SubmenuClosed find the template's "SubMenuPopupGrid" and animate it, or set final values
 * directly, as UISettingsWrapper.Instance.AnimationsEnabled decides. Space either clicks an item
 * or opens its submenu, and MenuItemMargin exposes a Thickness dependency property.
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
    public class MenuItem : System.Windows.Controls.MenuItem
    {
        /// <summary>
        /// These widths sum to 20 and are multiplied by DpiScaleX to pull the submenu back over the
        /// item; the shadow width alone, times DpiScaleY, lifts it upward.
        /// </summary>
        private const double _dropShadowWidth = 8.0;
        private const double _popupOverlapWidth = 10.0;
        private const double _borderThickness = 2.0;

        /// <summary>
        /// Registered on this class with a zero Thickness default; the MenuItemMargin wrapper reads
        /// and writes only through this registration.
        /// </summary>
        public static readonly DependencyProperty MenuItemMarginProperty =
            DependencyProperty.Register(nameof(MenuItemMargin), typeof(Thickness), typeof(MenuItem), new PropertyMetadata(new Thickness(0.0)));

        public MenuItem()
        {
            // SubmenuOpened and SubmenuClosed bubble, so these handlers also see events from
            // nested items and filter on Source.
            KeyDown += MenuItem_KeyDown;
            SubmenuOpened += MenuItem_SubmenuOpened;
            SubmenuClosed += MenuItem_SubmenuClosed;
        }

        internal bool IsTextTrimmed { get; set; }

        public Thickness MenuItemMargin
        {
            get => (Thickness)GetValue(MenuItemMarginProperty);
            set => SetValue(MenuItemMarginProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // If the template has no Popup part, no custom placement is installed; the callback is
            // only consulted when that Popup's Placement is Custom.
            if (GetTemplateChild("Popup") is Popup popup)
            {
                popup.CustomPopupPlacementCallback = GetContextMenuPlacement;
            }
        }

        /// <summary>
        /// Returns the preferred position first and the opposite side second; the Popup uses the
        /// first one that fits on screen.
        /// </summary>
        private CustomPopupPlacement[] GetContextMenuPlacement(Size popupSize, Size targetSize, Point offset)
        {
            try
            {
                var dpiScale = VisualTreeHelper.GetDpi(this);

                // Example: item at screen X 520 and parent at 500 gives false, so the popup is
                // tried on the right first and on the left second.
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
                // An exception from any step, including the deliberate throws for equal positions
                // or an unaccepted parent, yields one default placement at (0,0) with
                // PopupPrimaryAxis.None.
                return new CustomPopupPlacement[1];
            }
        }

        /// <summary>
        /// True when this item's left edge is further left on screen than its parent's. Equal X
        /// values throw, as does an unaccepted parent, so every caller catches.
        /// </summary>
        private bool ShouldPopupLocatedOnLeft()
        {
            var currentPoint = GetCurrentPointX();
            var parentPoint = GetParentPointX();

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
            // Parent is the logical parent. MenuItem here means this class, so a plain
            // System.Windows.Controls.MenuItem parent is not accepted and throws like any other
            // type.
            if (Parent is ContextMenu contextMenu)
            {
                return contextMenu.PointToScreen(new Point(0, 0)).X;
            }

            if (Parent is MenuItem menuItem)
            {
                return menuItem.PointToScreen(new Point(0, 0)).X;
            }

            throw new Exception();
        }

        /// <summary>
        /// With animations on, the width is divided by 0.8 before offsetting. Example: width 200
        /// becomes 250, and at DPI scale 1.0 the point is (-250 + 20, -8) = (-230, -8).
        /// </summary>
        private Point GetLeftPopupPoint(double popupWidth, DpiScale dpiScale)
        {
            if (UISettingsWrapper.Instance.AnimationsEnabled)
            {
                popupWidth /= 0.8;
            }

            return new Point(-popupWidth + ((MenuItem._popupOverlapWidth + MenuItem._dropShadowWidth + MenuItem._borderThickness) * dpiScale.DpiScaleX),
                -MenuItem._dropShadowWidth * dpiScale.DpiScaleY);
        }

        /// <summary>
        /// Example: targetWidth 150 at DPI scale 1.25 gives (150 - 25, -10) = (125, -10), so the
        /// popup overlaps the item's right edge.
        /// </summary>
        private Point GetRightPopupPoint(double targetWidth, DpiScale dpiScale)
        {
            return new Point(targetWidth - ((MenuItem._popupOverlapWidth + MenuItem._dropShadowWidth + MenuItem._borderThickness) * dpiScale.DpiScaleX),
                -MenuItem._dropShadowWidth * dpiScale.DpiScaleY);
        }

        private void ShowSubPopup()
        {
            // FindName looks in this item's applied template; without a SubMenuPopupGrid part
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
            // The grid grows from 80% to full size about the corner next to the parent over 350
            // ms, while its opacity rises from 0 to 1 in 150 ms.
            subMenuPopupGrid.RenderTransform = new ScaleTransform(0.8, 0.8);
            subMenuPopupGrid.RenderTransformOrigin = GetSubPopupRenderTransformOrigin();

            var xAnimation = new DoubleAnimationUsingKeyFrames();
            xAnimation.KeyFrames.Add(
                new SplineDoubleKeyFrame(
                    1.0,
                    KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(350)),
                    new KeySpline(0.22, 0.25, 0, 1)
                )
            );
            // Starting the animation on the new transform leaves any animation on the replaced
            // transform without effect on the grid.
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
            // With the default HoldEnd fill, the final opacity of 1 keeps overriding the local
            // Opacity value after the animation ends.
            subMenuPopupGrid.BeginAnimation(OpacityProperty, opacityAnimation);
        }

        private void ShowSubPopupWithoutAnimation(Grid subMenuPopupGrid)
        {
            subMenuPopupGrid.RenderTransform = new ScaleTransform(1, 1);
            subMenuPopupGrid.RenderTransformOrigin = GetSubPopupRenderTransformOrigin();
            // Null removes any held opacity animation, so the local Opacity set next takes effect.
            subMenuPopupGrid.BeginAnimation(OpacityProperty, null);
            subMenuPopupGrid.Opacity = 1;
        }

        private void HideSubPopup()
        {
            // Looks up the grid itself, so a template without SubMenuPopupGrid makes closing a
            // no-op.
            if (!(Template.FindName("SubMenuPopupGrid", this) is Grid subMenuPopupGrid))
                return;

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
            // out in 150 ms; the origin set on open is kept, so it shrinks toward that corner.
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
            // Sets the same 80% scale and zero opacity that the animated hide ends at.
            subMenuPopupGrid.RenderTransform = new ScaleTransform(0.8, 0.8);
            subMenuPopupGrid.Opacity = 0;
        }

        /// <summary>
        /// Space on TopLevelItem or SubmenuItem, roles without children, raises the click.
        /// Otherwise it opens the submenu and focuses the first child when that child is this
        /// MenuItem type. Other keys are left alone.
        /// </summary>
        private void MenuItem_KeyDown(object sender, KeyEventArgs e)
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

                    if (Items != null && Items.Count > 0 && Items[0] is MenuItem menuItem)
                        menuItem.Focus();
                }

                // Handled stops the Space key from routing further.
                e.Handled = true;
            }
        }

        private void MenuItem_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            // Events from nested items have another Source and are ignored here, so only this
            // item's submenu animates; a null argument skips the check.
            if (e != null && this != e.Source)
                return;

            ShowSubPopup();
        }

        private void MenuItem_SubmenuClosed(object sender, RoutedEventArgs e)
        {
            // Same Source filter as on open, so a nested submenu closing does not hide this item's
            // popup.
            if (e != null && this != e.Source)
                return;

            HideSubPopup();
        }
    }
}

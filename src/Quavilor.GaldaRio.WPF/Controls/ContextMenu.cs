/*
 * Extends the standard context menu to style its items by position, animate opening and closing
 * with scale and fade, give tooltips to items whose text is cut off, and follow the high-contrast
 * theme. Opening styles the top-level items, hooks submenu open and close events, starts the show
 * transition and queues a tooltip pass. Each submenu that opens repeats the styling and hooking
 * for its own children, and closing unhooks them again. The hide transition starts from
 * OnPropertyChanged when IsOpen turns false, and AnimationsEnabled decides each time whether
 * transitions play.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Quavilor.GaldaRio.WPF.AppTheme;
using Quavilor.GaldaRio.WPF.AttachedProperties;
using Quavilor.GaldaRio.WPF.Util;
using Quavilor.GaldaRio.WPF.WeakEvent;
using Popup = System.Windows.Controls.Primitives.Popup;
using PopupAnimation = System.Windows.Controls.Primitives.PopupAnimation;

namespace Quavilor.GaldaRio.WPF.Controls
{
    public class ContextMenu : System.Windows.Controls.ContextMenu, IWeakEventListener<AppThemeUpdatedEventArgs>
    {
        /// <summary>
        /// Holds the positional item styles; stays null if the loaded component is not a
        /// ResourceDictionary, which turns off item styling.
        /// </summary>
        private ResourceDictionary _resourceDictionary;

        public ContextMenu()
        {
            const string uriStr = "/Quavilor.GaldaRio.WPF;component/Controls/ContextMenuResources.xaml";
            _resourceDictionary =
                Application.LoadComponent(new Uri(uriStr, UriKind.Relative)) as ResourceDictionary;
            Loaded += ContextMenu_Loaded;
            Opened += ContextMenu_Opened;
            Closed += ContextMenu_Closed;
            var isHighContrast = AppThemeProvider.Instance.AppTheme == AppThemes.HighContrast;
            HighContrastProperties.SetIsHighContrast(this, isHighContrast);
            AppThemeProvider.Instance.AddListener(this);
        }

        ~ContextMenu()
        {
            AppThemeProvider.Instance.RemoveListener(this);
        }

        /// <summary>
        /// Starts the hide transition when IsOpen becomes false, before the base class handles the
        /// change.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == IsOpenProperty)
            {
                if (IsOpen == false)
                {
                    HideContextMenuPopup();
                }
            }

            base.OnPropertyChanged(e);
        }

        /// <summary>
        /// Picks a style key and margin from each MenuItem's position, e.g. with three items index
        /// 0 gets First* and margin 16,12,16,8, index 1 gets Middle* and 16,8,16,8, and index 2
        /// gets Last* and 16,8,16,12. A lone item gets Single* and 16,12,16,12.
        /// </summary>
        private void SetMenuItemFocusVisualStyle(ItemCollection items)
        {
            if (items == null || items.Count <= 0)
            {
                return;
            }

            if (_resourceDictionary == null)
            {
                return;
            }

            foreach (var item in items)
            {
                if (item is MenuItem menuItem)
                {
                    // The index counts every entry in the collection, not only MenuItems, so a
                    // separator at index 0 makes the first MenuItem a middle item.
                    int menuItemIndex = items.IndexOf(menuItem);
                    if (items.Count == 1)
                    {
                        // Headers (items with children) and plain items use different keys; the
                        // margin below is set whatever the role.
                        if (menuItem.Role == MenuItemRole.TopLevelHeader ||
                            menuItem.Role == MenuItemRole.SubmenuHeader)
                        {
                            menuItem.Style = _resourceDictionary["SingleMenuHeaderStyle"] as Style;
                        }
                        else if (menuItem.Role == MenuItemRole.TopLevelItem ||
                                 menuItem.Role == MenuItemRole.SubmenuItem)
                        {
                            menuItem.Style = _resourceDictionary["SingleMenuItemStyle"] as Style;
                        }

                        menuItem.MenuItemMargin = new Thickness(16, 12, 16, 12);
                    }
                    else if (menuItemIndex == 0)
                    {
                        if (menuItem.Role == MenuItemRole.TopLevelHeader ||
                            menuItem.Role == MenuItemRole.SubmenuHeader)
                        {
                            menuItem.Style = _resourceDictionary["FirstMenuHeaderStyle"] as Style;
                        }
                        else if (menuItem.Role == MenuItemRole.TopLevelItem ||
                                 menuItem.Role == MenuItemRole.SubmenuItem)
                        {
                            menuItem.Style = _resourceDictionary["FirstMenuItemStyle"] as Style;
                        }

                        menuItem.MenuItemMargin = new Thickness(16, 12, 16, 8);
                    }
                    else if (menuItemIndex == items.Count - 1)
                    {
                        if (menuItem.Role == MenuItemRole.TopLevelHeader ||
                            menuItem.Role == MenuItemRole.SubmenuHeader)
                        {
                            menuItem.Style = _resourceDictionary["LastMenuHeaderStyle"] as Style;
                        }
                        else if (menuItem.Role == MenuItemRole.TopLevelItem ||
                                 menuItem.Role == MenuItemRole.SubmenuItem)
                        {
                            menuItem.Style = _resourceDictionary["LastMenuItemStyle"] as Style;
                        }

                        menuItem.MenuItemMargin = new Thickness(16, 8, 16, 12);
                    }
                    else
                    {
                        if (menuItem.Role == MenuItemRole.TopLevelHeader ||
                            menuItem.Role == MenuItemRole.SubmenuHeader)
                        {
                            menuItem.Style = _resourceDictionary["MiddleMenuHeaderStyle"] as Style;
                        }
                        else if (menuItem.Role == MenuItemRole.TopLevelItem ||
                                 menuItem.Role == MenuItemRole.SubmenuItem)
                        {
                            menuItem.Style = _resourceDictionary["MiddleMenuItemStyle"] as Style;
                        }

                        menuItem.MenuItemMargin = new Thickness(16, 8, 16, 8);
                    }
                }
            }
        }

        /// <summary>
        /// Only items with children get handlers, since only they raise submenu events; opening
        /// such a submenu then hooks the next level down.
        /// </summary>
        private void AttachSubmenuEventHandler(ItemCollection items)
        {
            if (items == null || items.Count <= 0)
            {
                return;
            }

            foreach (var item in items)
            {
                if (item is MenuItem menuItem)
                {
                    if (menuItem.Items != null && menuItem.Items.Count > 0)
                    {
                        menuItem.SubmenuOpened += Item_SubmenuOpened;
                        menuItem.SubmenuClosed += Item_SubmenuClosed;
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors AttachSubmenuEventHandler on the same collection so that each open followed by a
        /// close leaves no handler behind.
        /// </summary>
        private void DetachSubmenuEventHandler(ItemCollection items)
        {
            if (items == null || items.Count <= 0)
            {
                return;
            }

            foreach (var item in items)
            {
                if (item is MenuItem menuItem)
                {
                    if (menuItem.Items != null && menuItem.Items.Count > 0)
                    {
                        menuItem.SubmenuOpened -= Item_SubmenuOpened;
                        menuItem.SubmenuClosed -= Item_SubmenuClosed;
                    }
                }
            }
        }

        private void ShowContextMenuPopupWithAnimation()
        {
            // Starts at 80% size so the spline keyframes below grow it to full size over 350 ms
            // while opacity fades in over 150 ms.
            RenderTransform = new ScaleTransform(0.8, 0.8);
            // If the menu's left screen edge lies left of the pointer, e.g. menu at x 500 and
            // pointer at 620, scaling is anchored at the top-right corner (1,0); otherwise it is
            // anchored at the top-left (0,0).
            RenderTransformOrigin = GetCurrentPointX() < GetMouseAbsolutePointX()
                ? new Point(1, 0)
                : new Point(0, 0);
            var doubleAnimationXKeyFrames = new DoubleAnimationUsingKeyFrames();
            doubleAnimationXKeyFrames.KeyFrames.Add(new SplineDoubleKeyFrame(
                    1, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(350)),
                    new KeySpline(0.22, 0.25, 0, 1))
            );
            RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, doubleAnimationXKeyFrames);

            var doubleAnimationYKeyFrames = new DoubleAnimationUsingKeyFrames();
            doubleAnimationYKeyFrames.KeyFrames.Add(new SplineDoubleKeyFrame(
                    1, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(350)),
                    new KeySpline(0.22, 0.25, 0, 1))
            );
            RenderTransform.BeginAnimation(ScaleTransform.ScaleYProperty, doubleAnimationYKeyFrames);

            var fadeInAnimation = new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(150));
            BeginAnimation(OpacityProperty, fadeInAnimation);
        }

        private void ShowContextMenuPopupWithoutAnimation()
        {
            RenderTransform = new ScaleTransform(1, 1);

            RenderTransformOrigin = GetCurrentPointX() < GetMouseAbsolutePointX()
                ? new Point(1, 0)
                : new Point(0, 0);

            // Clearing the opacity animation is required, because a held animation value overrides
            // the local Opacity set on the next line.
            BeginAnimation(OpacityProperty, null);
            Opacity = 1;
        }

        private double GetMouseAbsolutePointX()
        {
            // Converts the pointer position from menu coordinates to screen coordinates so it can
            // be compared with GetCurrentPointX.
            var position = Mouse.GetPosition(this);
            return PointToScreen(position).X;
        }

        private double GetCurrentPointX()
        {
            // Gives the screen X of the menu's own top-left corner.
            return PointToScreen(new Point(0, 0)).X;
        }

        private void HideContextMenuPopup()
        {
            if (UISettingsWrapper.Instance.AnimationsEnabled)
            {
                HideContextMenuPopupWithAnimation();
            }
            else
            {
                HideContextMenuPopupWithoutAnimation();
            }
        }

        private void HideContextMenuPopupWithAnimation()
        {
            // Shrinks from full size to 80% over 250 ms and fades to transparent over 150 ms, the
            // reverse of the show transition.
            RenderTransform = new ScaleTransform(1, 1);
            var doubleAnimationXKeyFrames = new DoubleAnimationUsingKeyFrames();
            doubleAnimationXKeyFrames.KeyFrames.Add(new SplineDoubleKeyFrame(
                    0.8, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(250)),
                    new KeySpline(0.33, 0, 0.2, 1))
            );
            RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, doubleAnimationXKeyFrames);

            var doubleAnimationYKeyFrames = new DoubleAnimationUsingKeyFrames();
            doubleAnimationYKeyFrames.KeyFrames.Add(new SplineDoubleKeyFrame(
                    0.8, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(250)),
                    new KeySpline(0.33, 0, 0.2, 1))
            );
            RenderTransform.BeginAnimation(ScaleTransform.ScaleYProperty, doubleAnimationYKeyFrames);

            var fadeOutAnimation = new DoubleAnimation(1, 0, TimeSpan.FromMilliseconds(150));
            BeginAnimation(OpacityProperty, fadeOutAnimation);
        }

        private void HideContextMenuPopupWithoutAnimation()
        {
            // Sets the same end state as the animated hide, 80% scale and opacity 0, without any
            // transition.
            RenderTransform = new ScaleTransform(0.8, 0.8);

            BeginAnimation(OpacityProperty, null);
            Opacity = 0;
        }

        /// <summary>
        /// Unlike the styling pass, this handles an empty collection by simply looping zero times.
        /// </summary>
        private void SetMenuItemsToolTip(ItemCollection items)
        {
            if (items == null)
            {
                return;
            }

            foreach (var item in items)
            {
                if (item is MenuItem menuItem)
                {
                    UpdateIsTrimmed(menuItem);
                    // Untrimmed items get no tooltip rather than the header, so only cut-off text
                    // shows a tooltip.
                    menuItem.ToolTip = menuItem.IsTextTrimmed ? menuItem.Header : null;
                }
            }
        }

        private void UpdateIsTrimmed(MenuItem menuItem)
        {
            // Without a text block or with trimming turned off, IsTextTrimmed keeps whatever value
            // it already had.
            var textBlock = GetTextBlockFromTemplate(menuItem);
            if (textBlock == null || textBlock.TextTrimming == TextTrimming.None)
            {
                return;
            }

            menuItem.IsTextTrimmed = textBlock.IsTrimmed();
        }

        private TextBlock GetTextBlockFromTemplate(MenuItem menuItem)
        {
            TextBlock textBlock = null;
            try
            {
                // Any exception here, e.g. from a null Template or one not yet applied, is
                // swallowed and the method returns null.
                var presenter =
                    menuItem.Template.FindName("MenuItemContentPresenter", menuItem) as ContentPresenter;
                if (presenter == null)
                {
                    return null;
                }

                // Takes the TextBlock that GetChildByType returns from the presenter's content.
                textBlock = presenter.GetChildByType<TextBlock>();
                if (textBlock == null)
                {
                    return null;
                }
            }
            catch
            {
                // ignored
            }

            return textBlock;
        }

        private void ContextMenu_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Makes the popup fade only when animations are on; a missing or failing template
                // lookup leaves the popup unchanged.
                if (Template.FindName("Popup", this) is Popup popup)
                {
                    popup.PopupAnimation = UISettingsWrapper.Instance.AnimationsEnabled
                        ? PopupAnimation.Fade
                        : PopupAnimation.None;
                }
            }
            catch
            {
            }
        }

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            if (!(sender is ContextMenu contextMenu))
            {
                return;
            }

            SetMenuItemFocusVisualStyle(contextMenu.Items);
            AttachSubmenuEventHandler(contextMenu.Items);
            if (UISettingsWrapper.Instance.AnimationsEnabled)
            {
                ShowContextMenuPopupWithAnimation();
            }
            else
            {
                ShowContextMenuPopupWithoutAnimation();
            }

            // The tooltip pass is queued on the dispatcher at Render priority instead of running
            // inside this handler, so trimming is checked after the open handler returns.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                SetMenuItemsToolTip(contextMenu.Items);
            }), System.Windows.Threading.DispatcherPriority.Render);
        }

        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            if (!(sender is ContextMenu contextMenu))
            {
                return;
            }

            // Unhooks only this menu's direct children; each submenu unhooks its own children in
            // Item_SubmenuClosed.
            DetachSubmenuEventHandler(contextMenu.Items);
        }

        private void Item_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            if (!(sender is MenuItem menuItem))
            {
                return;
            }

            SetMenuItemFocusVisualStyle(menuItem.Items);
            AttachSubmenuEventHandler(menuItem.Items);
            // Submenu items get the same deferred tooltip pass as the top level.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                SetMenuItemsToolTip(menuItem.Items);
            }), System.Windows.Threading.DispatcherPriority.Render);
        }

        private void Item_SubmenuClosed(object sender, RoutedEventArgs e)
        {
            if (!(sender is MenuItem menuItem))
            {
                return;
            }

            DetachSubmenuEventHandler(menuItem.Items);
        }

        public void ReceiveEvent(AppThemeUpdatedEventArgs args)
        {
            // Any theme other than HighContrast clears the flag.
            HighContrastProperties.SetIsHighContrast(this, args.AppTheme == AppThemes.HighContrast);
        }
    }
}

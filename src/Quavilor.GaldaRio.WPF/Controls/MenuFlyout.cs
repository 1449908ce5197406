/*
 * A WPF context menu that animates its own opening and closing, places itself against the right
 * edge of its target, and sets up its items each time a menu level opens. When IsOpen turns false,
 * the application-wide menu popup animation resource is switched to Fade or None and the hide
 * animation runs. The Closed handler, or the next Opened handler, restores that resource from the
 * state kept in _prevPopupAnimation and _isPopupAnimationKeyAdded. On open, and whenever a nested
 * item's submenu opens, the items at that level get a style chosen by position and role, and items
 * with children get submenu handlers so deeper levels are set up the same way. A deferred pass
 * then gives trimmed headers a tooltip, while the high-contrast attached property follows the
 * theme provider for the object's lifetime.
 */
using Quavilor.GaldaRio.WPF.AppTheme;
using Quavilor.GaldaRio.WPF.AttachedProperties;
using Quavilor.GaldaRio.WPF.Util;
using Quavilor.GaldaRio.WPF.WeakEvent;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Quavilor.GaldaRio.WPF.Controls
{
    /// <summary>
    /// Represents a menu that is shown on the screen when the user
    /// clicks a control such as a MenuFlyoutButton.
    /// </summary>
    /// <remarks>This class is equivalent to fluent's MenuFlyout</remarks>
    public class MenuFlyout : System.Windows.Controls.ContextMenu, IWeakEventListener<AppThemeUpdatedEventArgs>
    {
        #region Private fields

        /// <summary>
        /// Stores the common resource dictionary
        /// </summary>
        private ResourceDictionary _resourceDictionary;

        /// <summary>
        /// Stores the drop shadow width
        /// </summary>
        private const double _dropShadowWidth = 8.0;

        /// <summary>
        /// Stores the previous pop-up animation
        /// </summary>
        private PopupAnimation _prevPopupAnimation;

        /// <summary>
        /// Whether the pop-up animation key was missing and added here, so the rollback removes it
        /// </summary>
        private bool _isPopupAnimationKeyAdded;
        #endregion

        #region Constructors

        /// <summary>
        /// Creates and initializes the instance of <see cref="MenuFlyout"/>
        /// </summary>
        public MenuFlyout()
        {
            // Loads the compiled XAML dictionary that holds the position-based item styles; if the
            // loaded object is not a ResourceDictionary the field stays null and item styling is
            // skipped.
            var resourceUri = new Uri($"/Quavilor.GaldaRio.WPF;component/Controls/MenuFlyoutResources.xaml", UriKind.Relative);
            _resourceDictionary = Application.LoadComponent(resourceUri) as ResourceDictionary;

            // These two handlers run the show animation, the item setup and the rollback of the
            // shared popup animation resource.
            this.Opened += MenuFlyout_Opened;
            this.Closed += MenuFlyout_Closed;

            // WPF consults this callback only when Placement is Custom.
            this.CustomPopupPlacementCallback = GetPopupPlacement;

            // Sets the starting high-contrast state; later changes arrive through ReceiveEvent
            // once the next line registers this instance.
            HighContrastProperties.SetIsHighContrast(this, AppThemeProvider.Instance.AppTheme == AppThemes.HighContrast);
            AppThemeProvider.Instance.AddListener(this);
        }

        /// <summary>
        /// Finalizer
        /// </summary>
        ~MenuFlyout()
        {
            // Unregistering here rather than on close keeps theme updates arriving for as long as
            // the object exists, including while the menu is closed.
            AppThemeProvider.Instance.RemoveListener(this);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// See <see cref="System.Windows.UIElement.OnPropertyChanged(System.Windows.DependencyPropertyChangedEventArgs)"/>
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Acts only on the change to closed, before the base class handles it; opening is
            // handled by the Opened event instead.
            if (e.Property == System.Windows.Controls.ContextMenu.IsOpenProperty && !this.IsOpen)
            {
                // Switches the shared resource first; the matching rollback happens in
                // MenuFlyout_Closed, or in MenuFlyout_Opened if the menu opens again first.
                ChangeSystemMenuPopupAnimation();
                HideMenuFlyoutPopup();
            }
            
            base.OnPropertyChanged(e);
        }


        /// <summary>
        /// Sets the position-based style for all MenuFlyoutItems added in <see cref="MenuFlyout.Items"/> collection
        /// </summary>
        /// <param name="items"><see cref="ItemCollection"/></param>
        private void SetMenuFlyoutItemFocusVisualStyle(ItemCollection items)
        {
            // Null or empty collections leave the items untouched.
            if (items == null || items.Count <= 0)
            {
                return;
            }

            // Without the dictionary there are no styles to assign, so no item is changed.
            if (_resourceDictionary == null)
            {
                return;
            }

            foreach (var item in items)
            {
                if (item is MenuFlyoutItem menuFlyoutItem)
                {
                    // The index counts every entry in the collection, including ones that are not
                    // MenuFlyoutItem, so in [item, Separator, item] the first item gets a First
                    // style and the last a Last style.
                    int index = items.IndexOf(menuFlyoutItem);
                    // A one-entry collection uses the Single styles; in each position branch,
                    // header roles (items with children) and plain item roles get separate styles.
                    if (items.Count == 1)
                    {
                        if (menuFlyoutItem.Role == MenuItemRole.TopLevelHeader || menuFlyoutItem.Role == MenuItemRole.SubmenuHeader)
                        {
                            menuFlyoutItem.Style = _resourceDictionary["SingleMenuFlyoutHeaderStyle"] as Style;
                        }
                        else if (menuFlyoutItem.Role == MenuItemRole.TopLevelItem || menuFlyoutItem.Role == MenuItemRole.SubmenuItem)
                        {
                            menuFlyoutItem.Style = _resourceDictionary["SingleMenuFlyoutItemStyle"] as Style;
                        }
                    }
                    else if (index == 0)
                    {
                        if (menuFlyoutItem.Role == MenuItemRole.TopLevelHeader || menuFlyoutItem.Role == MenuItemRole.SubmenuHeader)
                        {
                            menuFlyoutItem.Style = _resourceDictionary["FirstMenuFlyoutHeaderStyle"] as Style;
                        }
                        else if (menuFlyoutItem.Role == MenuItemRole.TopLevelItem || menuFlyoutItem.Role == MenuItemRole.SubmenuItem)
                        {
                            menuFlyoutItem.Style = _resourceDictionary["FirstMenuFlyoutItemStyle"] as Style;
                        }
                    }
                    else if (index == items.Count - 1)
                    {
                        if (menuFlyoutItem.Role == MenuItemRole.TopLevelHeader || menuFlyoutItem.Role == MenuItemRole.SubmenuHeader)
                        {
                            menuFlyoutItem.Style = _resourceDictionary["LastMenuFlyoutHeaderStyle"] as Style;
                        }
                        else if (menuFlyoutItem.Role == MenuItemRole.TopLevelItem || menuFlyoutItem.Role == MenuItemRole.SubmenuItem)
                        {
                            menuFlyoutItem.Style = _resourceDictionary["LastMenuFlyoutItemStyle"] as Style;
                        }
                    }
                    else
                    {
                        if (menuFlyoutItem.Role == MenuItemRole.TopLevelHeader || menuFlyoutItem.Role == MenuItemRole.SubmenuHeader)
                        {
                            menuFlyoutItem.Style = _resourceDictionary["MiddleMenuFlyoutHeaderStyle"] as Style;
                        }
                        else if (menuFlyoutItem.Role == MenuItemRole.TopLevelItem || menuFlyoutItem.Role == MenuItemRole.SubmenuItem)
                        {
                            menuFlyoutItem.Style = _resourceDictionary["MiddleMenuFlyoutItemStyle"] as Style;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Attach event handler for submenu of <see cref="MenuFlyoutItem"/>
        /// </summary>
        /// <param name="items"><see cref="ItemCollection"/></param>
        private void AttachSubmenuEventHandler(ItemCollection items)
        {
            if (items == null || items.Count <= 0)
            {
                return;
            }

            foreach (var item in items)
            {
                // Only items with children can open a submenu, so only they are subscribed; their
                // handlers repeat styling and subscription one level down.
                if (item is MenuFlyoutItem menuFlyoutItem && menuFlyoutItem.Items != null && menuFlyoutItem.Items.Count > 0)
                {
                    menuFlyoutItem.SubmenuOpened += Item_SubmenuOpened;
                    menuFlyoutItem.SubmenuClosed += Item_SubmenuClosed;
                }
            }
        }

        /// <summary>
        /// Detach event handler for submenu of <see cref="MenuFlyoutItem"/>
        /// </summary>
        /// <param name="items"><see cref="ItemCollection"/></param>
        private void DetachSubmenuEventHandler(ItemCollection items)
        {
            if (items == null || items.Count <= 0)
            {
                return;
            }

            foreach (var item in items)
            {
                // Uses the same filter as the attach step so the same items are unsubscribed;
                // removing a handler that was never added has no effect.
                if (item is MenuFlyoutItem menuFlyoutItem && menuFlyoutItem.Items != null && menuFlyoutItem.Items.Count > 0)
                {
                    menuFlyoutItem.SubmenuOpened -= Item_SubmenuOpened;
                    menuFlyoutItem.SubmenuClosed -= Item_SubmenuClosed;
                }
            }
        }

        /// <summary>
        /// Changes an application resource that every menu reading MenuPopupAnimationKey uses, not
        /// only this flyout, which is why each change is paired with
        /// RollBackSystemMenuPopupAnimation.
        /// </summary>
        private void ChangeSystemMenuPopupAnimation()
        {
            PopupAnimation popupAnimation = UISettingsWrapper.Instance.AnimationsEnabled ? PopupAnimation.Fade : PopupAnimation.None;

            if (Application.Current.Resources.Contains(SystemParameters.MenuPopupAnimationKey))
            {
                // Keeps the previous value so RollBackSystemMenuPopupAnimation can put it back.
                // When the key was missing, the else branch adds it and marks it for removal.
                _prevPopupAnimation = (PopupAnimation)Application.Current.Resources[SystemParameters.MenuPopupAnimationKey];
                Application.Current.Resources[SystemParameters.MenuPopupAnimationKey] = popupAnimation;
            }
            else
            {
                // The flag makes the next rollback remove the key instead of writing
                // _prevPopupAnimation back.
                _isPopupAnimationKeyAdded = true;
                Application.Current.Resources.Add(SystemParameters.MenuPopupAnimationKey, popupAnimation);
            }
        }

        /// <summary>
        /// May run twice in one cycle, in Closed and then in the next Opened; if nothing else
        /// changed the resource, the second run finds no key or writes the same saved value again.
        /// </summary>
        private void RollBackSystemMenuPopupAnimation()
        {
            // A key that ChangeSystemMenuPopupAnimation added is removed again, so the system
            // setting applies to other menus.
            if (_isPopupAnimationKeyAdded)
            {
                // Cleared first so a second rollback does not remove the key again.
                _isPopupAnimationKeyAdded = false;
                Application.Current.Resources.Remove(SystemParameters.MenuPopupAnimationKey);
            }
            else if (Application.Current.Resources.Contains(SystemParameters.MenuPopupAnimationKey))
            {
                // Only writes back when the key exists.
                Application.Current.Resources[SystemParameters.MenuPopupAnimationKey] = _prevPopupAnimation;
            }
        }

        /// <summary>
        /// Sets animation for the menu flyout pop-up.
        /// </summary>
        private void ShowMenuFlyoutPopup()
        {
            // AnimationsEnabled is read on every open and close, so a settings change takes effect
            // at the next transition.
            if(UISettingsWrapper.Instance.AnimationsEnabled)
            {
                ShowMenuFlyoutPopupWithAnimation();
            }
            else
            {
                ShowMenuFlyoutPopupWithoutAnimation();
            }
        }

        /// <summary>
        /// Each scale animation has key frames but no From value, so it runs from the 0.8 base of
        /// the new ScaleTransform up to 1. RenderTransformOrigin is not set here, so after any
        /// close it is the top-right point (1, 0) left by the hide methods, and before the first
        /// close it is the default.
        /// </summary>
        private void ShowMenuFlyoutPopupWithAnimation()
        {
            // Opening grows the popup from 0.8 to 1 over 350 ms while fading in over 150 ms.
            this.RenderTransform = new ScaleTransform(0.8, 0.8);

            DoubleAnimationUsingKeyFrames scaleXAnimation = new DoubleAnimationUsingKeyFrames();
            // KeySpline(0.22, 0.25, 0, 1) ends with a flat slope, so the scale settles onto 1
            // rather than stopping abruptly at 350 ms.
            scaleXAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(1, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(350)),
                new KeySpline(0.22, 0.25, 0, 1)));

            ((ScaleTransform)this.RenderTransform).BeginAnimation(ScaleTransform.ScaleXProperty, scaleXAnimation);

            DoubleAnimationUsingKeyFrames scaleYAnimation = new DoubleAnimationUsingKeyFrames();
            scaleYAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(1, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(350)),
               new KeySpline(0.22, 0.25, 0, 1)));

            ((ScaleTransform)this.RenderTransform).BeginAnimation(ScaleTransform.ScaleYProperty, scaleYAnimation);

            // From is given explicitly as 0, so the fade starts fully transparent whatever opacity
            // the previous close left.
            DoubleAnimation opacityAnimation = new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(150));

            this.BeginAnimation(OpacityProperty, opacityAnimation);
        }

        /// <summary>
        /// Jumps straight to the fully open state, scale 1 and opacity 1, with no transition.
        /// </summary>
        private void ShowMenuFlyoutPopupWithoutAnimation()
        {
            this.RenderTransform = new ScaleTransform(1, 1);
            // Passing null removes any running or held opacity animation, such as the fade-out
            // from the last close; without it the held animated value would override the local
            // Opacity set next.
            this.BeginAnimation(OpacityProperty, null);
            this.Opacity = 1;
        }

        /// <summary>
        /// Sets animation for the menu flyout pop-up.
        /// </summary>
        private void HideMenuFlyoutPopup()
        {
            if (UISettingsWrapper.Instance.AnimationsEnabled)
            {
                HideMenuFlyoutPopupWithAnimation();
            }
            else
            {
                HideMenuFlyoutPopupWithoutAnimation();
            }
        }

        /// <summary>
        /// Shrinks toward the top-right corner (1, 0), the edge that GetPopupPlacement aligns with
        /// the target. Scale goes from 1 to 0.8 over 250 ms while opacity goes from 1 to 0 over 150
        /// ms, so the popup is invisible before the shrink ends.
        /// </summary>
        private void HideMenuFlyoutPopupWithAnimation()
        {
            this.RenderTransform = new ScaleTransform(1, 1);
            this.RenderTransformOrigin = new Point(1, 0);
            DoubleAnimationUsingKeyFrames scaleXAnimation = new DoubleAnimationUsingKeyFrames();
            scaleXAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(0.8, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(250)),
               new KeySpline(0.33, 0, 0.2, 1)));

            ((ScaleTransform)this.RenderTransform).BeginAnimation(ScaleTransform.ScaleXProperty, scaleXAnimation);

            DoubleAnimationUsingKeyFrames scaleYAnimation = new DoubleAnimationUsingKeyFrames();
            scaleYAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(0.8, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(250)),
               new KeySpline(0.33, 0, 0.2, 1)));

            ((ScaleTransform)this.RenderTransform).BeginAnimation(ScaleTransform.ScaleYProperty, scaleYAnimation);

            DoubleAnimation opacityAnimation = new DoubleAnimation(1, 0, TimeSpan.FromMilliseconds(150));

            this.BeginAnimation(OpacityProperty, opacityAnimation);
        }

        /// <summary>
        /// Sets the same end state the animated hide reaches, 0.8 scale and zero opacity, directly.
        /// </summary>
        private void HideMenuFlyoutPopupWithoutAnimation()
        {
            this.RenderTransform = new ScaleTransform(0.8, 0.8);
            this.RenderTransformOrigin = new Point(1, 0);
            this.Opacity = 0;
        }

        /// <summary>
        /// Gives each MenuFlyoutItem its Header as a tooltip only when the header text is trimmed,
        /// and clears the tooltip otherwise; non-MenuFlyoutItem entries are skipped.
        /// </summary>
        private void SetMenuFlyoutItemsToolTip(ItemCollection items)
        {
            if (items == null)
            {
                return;
            }

            foreach (var item in items)
            {
                if (item is MenuFlyoutItem menuFlyoutItem)
                {
                    this.UpdateIsTextTrimmed(menuFlyoutItem);

                    // When UpdateIsTextTrimmed returns early the flag keeps its earlier value, so
                    // the tooltip follows that earlier state.
                    menuFlyoutItem.ToolTip = menuFlyoutItem.IsTextTrimmed
                        ? menuFlyoutItem.Header
                        : null;
                }
            }
        }

        /// <summary>
        /// Leaves IsTextTrimmed unchanged when no TextBlock is found or its TextTrimming is None,
        /// since text without trimming cannot be cut off.
        /// </summary>
        private void UpdateIsTextTrimmed(MenuFlyoutItem menuFlyoutItem)
        {
            TextBlock textBlock = this.GetTextBlockFromTemplate(menuFlyoutItem);

            if (textBlock == null || textBlock.TextTrimming == TextTrimming.None)
            {
                return;
            }

            menuFlyoutItem.IsTextTrimmed = TextBlockExtensions.IsTrimmed(textBlock);
        }

        /// <summary>
        /// Finds the first TextBlock below the template part named MenuItemContentPresenter.
        /// Returns null when the part is missing or not a ContentPresenter, when no TextBlock is
        /// below it, or when any step throws, for example when Template is null.
        /// </summary>
        private TextBlock GetTextBlockFromTemplate(MenuFlyoutItem menuFlyoutItem)
        {
            TextBlock textBlock = null;

            try
            {
                if (menuFlyoutItem.Template.FindName("MenuItemContentPresenter", menuFlyoutItem) is not ContentPresenter contentPresenter)
                {
                    return null;
                }

                textBlock = VisualTreeUtil.GetChildByType<TextBlock>(contentPresenter);

                if (textBlock == null)
                {
                    return null;
                }
            }
            catch { }

            return textBlock;
        }

        /// <summary>
        /// Event handler for <see cref="Controls.MenuFlyout.Opened"/> event
        /// </summary>
        private void MenuFlyout_Opened(object sender, RoutedEventArgs e)
        {
            // Shows first, then restores the shared animation resource that the last change to
            // closed switched.
            ShowMenuFlyoutPopup();
            RollBackSystemMenuPopupAnimation();

            // For its own Opened event the sender is this flyout; the type test gives a typed
            // reference and returns for any other sender.
            if(sender is not MenuFlyout menuFlyout)
            {
                return;
            }

            SetMenuFlyoutItemFocusVisualStyle(menuFlyout.Items);
            AttachSubmenuEventHandler(menuFlyout.Items);

            // Queued at Render priority instead of run here, so the trimming check sees the items
            // after the opened popup has laid them out.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                SetMenuFlyoutItemsToolTip(menuFlyout.Items);
            }), System.Windows.Threading.DispatcherPriority.Render);
        }

        /// <summary>
        /// Event handler for <see cref="Controls.MenuFlyout.Closed"/> event
        /// </summary>
        private void MenuFlyout_Closed(object sender, RoutedEventArgs e)
        {
            if (sender is not MenuFlyout menuFlyout)
            {
                return;
            }

            // Unsubscribes the top-level items, so the next open, which subscribes again, does not
            // add a second handler.
            DetachSubmenuEventHandler(menuFlyout.Items);

            // Restores MenuPopupAnimationKey, which was switched when IsOpen became false.
            RollBackSystemMenuPopupAnimation();
        }

        /// <summary>
        /// Event handler for <see cref="Controls.MenuFlyoutItem.SubmenuOpened"/> event
        /// </summary>
        private void Item_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            if (sender is not MenuFlyoutItem menuFlyoutItem)
            {
                return;
            }

            // Same setup as MenuFlyout_Opened, applied to the children of the item whose submenu
            // opened; their own children get handlers, so each deeper level is set up when it
            // opens.
            SetMenuFlyoutItemFocusVisualStyle(menuFlyoutItem.Items);
            AttachSubmenuEventHandler(menuFlyoutItem.Items);

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                SetMenuFlyoutItemsToolTip(menuFlyoutItem.Items);
            }), System.Windows.Threading.DispatcherPriority.Render);
        }

        /// <summary>
        /// Event handler for <see cref="Controls.MenuFlyoutItem.SubmenuClosed"/> event
        /// </summary>
        private void Item_SubmenuClosed(object sender, RoutedEventArgs e)
        {
            if (sender is not MenuFlyoutItem menuFlyoutItem)
            {
                return;
            }

            // Only the children's handlers are removed; the handlers on this item stay until its
            // parent level closes.
            DetachSubmenuEventHandler(menuFlyoutItem.Items);
        }

        /// <summary>
        /// Gets called when <see cref="Controls.MenuFlyout.IsOpen"/> is set to true.
        /// Specifies the location of the <see cref="System.Windows.Controls.Primitives.Popup"/> for the <see cref="Controls.MenuFlyout"/>
        /// </summary>
        /// <param name="popupSize">Popup size</param>
        /// <param name="targetSize">Target size</param>
        /// <param name="offset">Offset</param>
        /// <returns>Array of <see cref="CustomPopupPlacement"/></returns>
        private CustomPopupPlacement[] GetPopupPlacement(Size popupSize, Size targetSize, Point offset)
        {
            // Scales the 8-unit shadow width by the target's DPI factors; DpiScaleX 1.5 turns it
            // into 12.
            DpiScale dpi = VisualTreeHelper.GetDpi(this.PlacementTarget);

            // The popup is measured without its render transform, so the 0.8 starting scale of the
            // open animation does not change its width.
            double popupWidth = popupSize.Width;

            // Returns a single placement: x = target width - popup width + shadow aligns the
            // popup's right edge with the target's, moved right by the shadow width, and y lifts
            // it by the shadow height. With target width 100, popup width 216 and scale 1.5, x =
            // 100 - 216 + 12 = -104 and y = -12.
            return new[]
            {
                new CustomPopupPlacement(
                    new Point(targetSize.Width - popupWidth + _dropShadowWidth * dpi.DpiScaleX, -_dropShadowWidth * dpi.DpiScaleY),
                    PopupPrimaryAxis.Horizontal),
            };
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Gets called when a <see cref="AppThemeProvider"/> instance raise <see cref="AppThemeProvider.AppThemeUpdated"/> event
        /// </summary>
        /// <param name="args"><see cref="AppThemeUpdatedEventArgs"/></param>
        public void ReceiveEvent(AppThemeUpdatedEventArgs args)
        {
            // Keeps the attached high-contrast flag in step with the current theme after the value
            // set in the constructor.
            HighContrastProperties.SetIsHighContrast(this, args.AppTheme == AppThemes.HighContrast);
        }
        #endregion
    }
}

/*
 * A WPF radio button that sets IsNarrowWindow from its window's breakpoint range type and switches
 * its template's checked and unchecked image groups through visual states. Loaded subscribes to
 * the window's breakpoint changes when the window provides them. It then sets the image opacities
 * to match IsChecked and marks the control loaded. Unloaded undoes both steps. Checked and
 * Unchecked make both image groups visible, then go to an animated or non-animated state chosen by
 * the global animation setting. CheckedAnimationCompleted is raised once per handled check, and a
 * flag keeps check runs from overlapping.
 */
using Quavilor.GaldaRio.WPF.EventHandlers;
using Quavilor.GaldaRio.WPF.Interfaces;
using Quavilor.GaldaRio.WPF.Util;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Quavilor.GaldaRio.WPF.Controls
{
    public class RadioButton : System.Windows.Controls.RadioButton
    {
        private const string _uncheckedImageGridName = "part_UncheckedImageGroup";
        private const string _checkedImageGridName = "part_CheckedImageGroup";

        /// <summary>
        /// Set while the check storyboard plays. It makes Checked drop further checks and lets the
        /// Completed handler raise the event once per run. Unchecked clears it.
        /// </summary>
        private bool _isCheckedAnimationRunning;
        /// <summary>
        /// True only between Loaded and Unloaded. Checked and Unchecked do nothing outside that
        /// span, and the next Loaded sets the opacities from IsChecked.
        /// </summary>
        private bool _isLoaded;

        /// <summary>
        /// The window whose breakpoint changes this control follows while it is loaded.
        /// </summary>
        private IWindowBreakpointRangeTypeProvider _windowBreakpointRangeTypeProvider;

        public RadioButton()
        {
            Loaded += RadioButton_Loaded;
            Unloaded += RadioButton_Unloaded;
            Checked += RadioButton_Checked;
            Unchecked += RadioButton_Unchecked;
        }

        /// <summary>
        /// Raised at once when animations are off or the storyboard is not found, otherwise when
        /// the storyboard completes. It is not raised for checks made while unloaded or during a
        /// running check animation.
        /// </summary>
        public event EventHandler CheckedAnimationCompleted;

        public static readonly DependencyProperty IsContainerSelectedProperty =
            DependencyProperty.Register("IsContainerSelected", typeof(bool), typeof(RadioButton),
                new PropertyMetadata(false));

        /// <summary>
        /// True when the window's breakpoint range type is Small. It is set in Loaded and on each
        /// breakpoint change.
        /// </summary>
        public static readonly DependencyProperty IsNarrowWindowProperty =
            DependencyProperty.Register("IsNarrowWindow", typeof(bool), typeof(RadioButton),
                new PropertyMetadata(false));

        public bool IsContainerSelected 
        {
            get { return (bool)GetValue(IsContainerSelectedProperty); }
            set { SetValue(IsContainerSelectedProperty, value); }
        }

        public bool IsNarrowWindow
        {
            get { return (bool)GetValue(IsNarrowWindowProperty); }
            set { SetValue(IsNarrowWindowProperty, value); }
        }

        private void RadioButton_Loaded(object sender, RoutedEventArgs e)
        {
            // If this control is in a window that supports different breakpoint range types, subscribes events.
            if (Window.GetWindow(this) is IWindowBreakpointRangeTypeProvider windowBreakpointRangeTypeProvider)
            {
                windowBreakpointRangeTypeProvider.WindowBreakpointRangeTypeChanged += RadioButton_WindowBreakpointRangeTypeChanged;
                _windowBreakpointRangeTypeProvider = windowBreakpointRangeTypeProvider;
                // Reads the current type so the property is right before any change event arrives.
                UpdateValueOfIsNarrowWindow(WindowUtil.GetWindowBreakpointRangeType(this));
            }

            // Changes UI only.
            if (IsChecked == true)
            {
                SetGridOpacity(_checkedImageGridName, 1);
                SetGridOpacity(_uncheckedImageGridName, 0);
            }
            else
            {
                SetGridOpacity(_checkedImageGridName, 0);
                SetGridOpacity(_uncheckedImageGridName, 1);
            }

            _isLoaded = true;
        }

        private void RadioButton_Unloaded(object sender, RoutedEventArgs e)
        {
            _isLoaded = false;

            // The window's event would keep this control alive; Loaded subscribes again.
            if (_windowBreakpointRangeTypeProvider != null)
            {
                _windowBreakpointRangeTypeProvider.WindowBreakpointRangeTypeChanged -= RadioButton_WindowBreakpointRangeTypeChanged;
                _windowBreakpointRangeTypeProvider = null;
            }
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // A check during a running animation is dropped, so a second CheckedAnimationCompleted
            // cannot come before the first.
            if (_isLoaded == false || _isCheckedAnimationRunning == true)
            {
                return;
            }

            // Undoes the zero opacity that Loaded may have set on one group, before the state
            // change.
            ShowAllImageGrids();

            // Apply Animation
            if (UISettingsWrapper.Instance.AnimationsEnabled == false)
            {
                VisualStateManager.GoToState(this, "CheckedState_AnimationEffectOff", false);
                CheckedAnimationCompleted?.Invoke(this, EventArgs.Empty);
                return;
            }

            // If the template has no Storyboard under this name, the event is raised at once and
            // no visual state is entered.
            if (!(Template.FindName("part_RadioButtonCheckedAnimation", this) is Storyboard animation))
            {
                CheckedAnimationCompleted?.Invoke(this, EventArgs.Empty);
                return;
            }

            // Removed first, so repeated checks keep one handler on the template's storyboard.
            animation.Completed -= RadioButtonCheckedAnimation_Completed;
            animation.Completed += RadioButtonCheckedAnimation_Completed;

            _isCheckedAnimationRunning = true;
            VisualStateManager.GoToState(this, "CheckedState", false);
        }

        private void RadioButtonCheckedAnimation_Completed(object sender, EventArgs e)
        {
            // Ignores a completion that comes after Unchecked cleared the flag, so the event is
            // not raised for that run.
            if (_isCheckedAnimationRunning == false)
            {
                return;
            }

            CheckedAnimationCompleted?.Invoke(this, EventArgs.Empty);

            _isCheckedAnimationRunning = false;
        }

        private void RadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            // Leaving the checked state stops a running check animation, which then raises no
            // Completed, so the flag is cleared here.
            _isCheckedAnimationRunning = false;

            // The flag is cleared before this test, so an uncheck while unloaded still resets it.
            if (_isLoaded == false)
            {
                return;
            }

            ShowAllImageGrids();

            if (UISettingsWrapper.Instance.AnimationsEnabled == false)
            {
                VisualStateManager.GoToState(this, "UncheckedState_AnimationEffectOff", false);
                return;
            }

            VisualStateManager.GoToState(this, "UncheckedState", false);
        }

        private void RadioButton_WindowBreakpointRangeTypeChanged(object sender, WindowBreackpointRangeTypeChangedEventArgs e)
        {
            UpdateValueOfIsNarrowWindow(e.WindowBreakpointRangeType);
        }

        private bool SetGridOpacity(string gridName, double opacity)
        {
            // Returns false and changes nothing when the template has no element of that name or
            // it is not a Grid.
            if (!(Template.FindName(gridName, this) is Grid grid))
            {
                return false;
            }

            grid.Opacity = opacity;
            return true;
        }

        private bool ShowAllImageGrids()
        {
            // The && stops at the first false, so if the checked group is missing, the unchecked
            // group's opacity is left as it was.
            return SetGridOpacity(_checkedImageGridName, 1) && SetGridOpacity(_uncheckedImageGridName, 1);
        }

        private void UpdateValueOfIsNarrowWindow(Enums.WindowBreakpointRangeType type)
        {
            // For example, Small gives true and every other range type gives false.
            IsNarrowWindow = type == Enums.WindowBreakpointRangeType.Small;
        }
    }
}

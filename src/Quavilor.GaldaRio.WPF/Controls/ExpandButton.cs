/*
 * A button that flips a two-way-bindable IsExpanded on each click. When animations are enabled, it
 * first plays a storyboard from its resource dictionary, chosen by the state before the flip. The
 * storyboard is begun as controllable on this element and removed from it on completion, which
 * releases its animated values.
 */
using Quavilor.GaldaRio.WPF.Util;
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Quavilor.GaldaRio.WPF.Controls
{
    public class ExpandButton : ButtonBase
    {
        /// <summary>
        /// Binds two-way by default, so the toggle made by a click flows back to a bound source.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register(nameof(IsExpanded), typeof(bool), typeof(ExpandButton), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, IsExpandedPropertyChangedCallback));

        private ResourceDictionary _resourceDictionary;
        private Storyboard _storyboard;

        public ExpandButton()
        {
            InitExpndButton();
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        /// <summary>
        /// Forwards only when the target is an ExpandButton and the new value is a bool; any
        /// exception is ignored.
        /// </summary>
        private static void IsExpandedPropertyChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            try
            {
                if (obj is ExpandButton expandButton)
                {
                    if (args.NewValue is bool value)
                    {
                        expandButton.OnIsExpandedChanged(value);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void OnIsExpandedChanged(bool status)
        {
            // A current value, so a one-way binding on IsExpanded stays in place.
            SetCurrentValue(IsExpandedProperty, status);
        }

        private void InitExpndButton()
        {
            _resourceDictionary = Application.LoadComponent(new Uri($"/{typeof(ExpandButton).Assembly.GetName().Name};component/Controls/ExpandButtonResources.xaml", UriKind.Relative)) as ResourceDictionary;
            Click += ExpandButton_Click;
        }

        private void StartAnimation(string animationName)
        {
            // A missing key, or a resource that is not a Storyboard, starts nothing.
            if (!_resourceDictionary.Contains(animationName))
            {
                return;
            }

            _storyboard = _resourceDictionary[animationName] as Storyboard;

            if (_storyboard == null)
            {
                return;
            }

            // Removed first, so repeated clicks keep one handler on the shared storyboard.
            _storyboard.Completed -= Storyboard_Completed;
            _storyboard.Completed += Storyboard_Completed;
            // A controllable begin scoped to this element, which Remove in Storyboard_Completed
            // requires.
            _storyboard.Begin(this, true);
        }

        #region EventHandler

        private void ExpandButton_Click(object sender, RoutedEventArgs e)
        {
            if (UISettingsWrapper.Instance.AnimationsEnabled)
            {
                // Chosen before the toggle below: an expanded button plays the collapse animation,
                // and a collapsed one plays the expand animation.
                StartAnimation(IsExpanded ? "ExpandButtonCollapseAnimation" : "ExpandButtonExpandAnimation");
            }

            IsExpanded = !IsExpanded;
        }

        private void Storyboard_Completed(object sender, EventArgs e)
        {
            if (_storyboard != null)
            {
                // Removing the storyboard drops its animated values so the properties return to
                // their base values; clearing the field lets the next click fetch the storyboard
                // again.
                _storyboard.Remove(this);
                _storyboard = null;
            }
        }

        #endregion
    }
}

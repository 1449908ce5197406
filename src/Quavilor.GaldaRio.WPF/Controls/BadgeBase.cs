/*
 * Mirrors another element's hover and pressed state onto a badge. TargetContainer names that
 * element, and value-change listeners on its IsMouseOver and IsPressed properties copy each new
 * value into IsContainerHovered and IsContainerPressed. Changing TargetContainer moves the
 * listeners from the old element to the new one, loading re-attaches them to the current one, and
 * unloading detaches them. IsContainerSelected has no logic here and only holds what it is given.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace Quavilor.GaldaRio.WPF.Controls
{
    public class BadgeBase : UserControl
    {
        public BadgeBase()
        {
            // The container's descriptors would keep the badge alive, so it stops following the
            // container while it is out of the tree and follows it again when loaded.
            Loaded += BadgeBase_Loaded;
            Unloaded += BadgeBase_Unloaded;
        }

        /// <summary>
        /// Typed as object so any element can be the target; the changed callback moves the
        /// listeners whenever the value changes, including to or from null.
        /// </summary>
        public static readonly DependencyProperty TargetContainerProperty = DependencyProperty.Register(nameof(TargetContainer), typeof(object), typeof(BadgeBase), new PropertyMetadata(null, new PropertyChangedCallback(TargetContainerPropertyChangedCallback)));
        public object TargetContainer
        {
            get => GetValue(TargetContainerProperty);
            set => SetValue(TargetContainerProperty, value);
        }

        /// <summary>
        /// Public static so the metadata can reference it; a call for an object that is not a
        /// BadgeBase does nothing.
        /// </summary>
        public static void TargetContainerPropertyChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if (obj is not BadgeBase badge)
            {
                return;
            }

            badge.OnTargetContainerChanged(args.OldValue, args.NewValue);
        }

        public static readonly DependencyProperty IsContainerSelectedProperty = DependencyProperty.Register(nameof(IsContainerSelected), typeof(bool), typeof(BadgeBase), new PropertyMetadata(false));
        public bool IsContainerSelected
        {
            get => (bool)GetValue(IsContainerSelectedProperty);
            set => SetValue(IsContainerSelectedProperty, value);
        }

        internal static readonly DependencyProperty IsContainerHoveredProperty = DependencyProperty.Register(nameof(IsContainerHovered), typeof(bool), typeof(BadgeBase), new PropertyMetadata(false));
        internal bool IsContainerHovered
        {
            get => (bool)GetValue(IsContainerHoveredProperty);
            set => SetValue(IsContainerHoveredProperty, value);
        }

        internal static readonly DependencyProperty IsContainerPressedProperty = DependencyProperty.Register(nameof(IsContainerPressed), typeof(bool), typeof(BadgeBase), new PropertyMetadata(false));
        internal bool IsContainerPressed
        {
            get => (bool)GetValue(IsContainerPressedProperty);
            set => SetValue(IsContainerPressedProperty, value);
        }

        /// <summary>
        /// Detaches from the old container before attaching to the new one. Either may be null, and
        /// every helper returns early on null, so a null new value only detaches.
        /// </summary>
        private void OnTargetContainerChanged(object oldTargetContainer, object newTargetContainer)
        {
            if (oldTargetContainer != null)
            {
                UnregisterIsMouseOverChangedEventHandler(oldTargetContainer);
                UnregisterIsPressedChangedEventHandler(oldTargetContainer);
            }

            RegisterIsMouseOverChangedEventHandler(newTargetContainer);
            RegisterIsPressedChangedEventHandler(newTargetContainer);
        }

        private void BadgeBase_Loaded(object sender, RoutedEventArgs e)
        {
            // Passing the same container as old and new removes any existing listener before
            // adding it again, so a second Loaded without an Unloaded in between still leaves one
            // listener per property, not two.
            OnTargetContainerChanged(TargetContainer, TargetContainer);
        }

        private void BadgeBase_Unloaded(object sender, RoutedEventArgs e)
        {
            // Only detaches; TargetContainer keeps its value so the next Loaded can re-attach to
            // it.
            OnTargetContainerChanged(TargetContainer, null);
        }

        private void RegisterIsMouseOverChangedEventHandler(object targetContainer)
        {
            if (targetContainer == null)
            {
                return;
            }

            // A null descriptor skips attaching without any error.
            DependencyPropertyDescriptor dependencyPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(UIElement.IsMouseOverProperty, typeof(UIElement));
            if (dependencyPropertyDescriptor == null)
            {
                return;
            }

            dependencyPropertyDescriptor.AddValueChanged(targetContainer, TargetContainer_IsMouseOverChanged);
        }

        private void RegisterIsPressedChangedEventHandler(object targetContainer)
        {
            if (targetContainer == null)
            {
                return;
            }

            DependencyPropertyDescriptor dependencyPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(System.Windows.Controls.Primitives.ButtonBase.IsPressedProperty, typeof(System.Windows.Controls.Primitives.ButtonBase));
            if (dependencyPropertyDescriptor == null)
            {
                return;
            }

            // The method-group handler compares equal to the one given to RemoveValueChanged,
            // which lets the unregister helper find and detach it.
            dependencyPropertyDescriptor.AddValueChanged(targetContainer, TargetContainer_IsPressedChanged);
        }

        private void UnregisterIsMouseOverChangedEventHandler(object targetContainer)
        {
            if (targetContainer == null)
            {
                return;
            }

            DependencyPropertyDescriptor dependencyPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(UIElement.IsMouseOverProperty, typeof(UIElement));
            if (dependencyPropertyDescriptor == null)
            {
                return;
            }

            dependencyPropertyDescriptor.RemoveValueChanged(targetContainer, TargetContainer_IsMouseOverChanged);
        }

        private void UnregisterIsPressedChangedEventHandler(object targetContainer)
        {
            if (targetContainer == null)
            {
                return;
            }

            DependencyPropertyDescriptor dependencyPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(System.Windows.Controls.Primitives.ButtonBase.IsPressedProperty, typeof(System.Windows.Controls.Primitives.ButtonBase));
            if (dependencyPropertyDescriptor == null)
            {
                return;
            }

            dependencyPropertyDescriptor.RemoveValueChanged(targetContainer, TargetContainer_IsPressedChanged);
        }

        private void TargetContainer_IsMouseOverChanged(object sender, EventArgs e)
        {
            // The sender is the container whose value changed; a sender that is not a UIElement
            // leaves the flag as it was.
            if (sender is not UIElement element)
            {
                return;
            }
            // The flag is written only here, so after a container switch it keeps its old value
            // until the new container's IsMouseOver next changes.
            IsContainerHovered = element.IsMouseOver;
        }

        private void TargetContainer_IsPressedChanged(object sender, EventArgs e)
        {
            if (sender is not System.Windows.Controls.Primitives.ButtonBase element)
            {
                return;
            }
            // A container that is not a ButtonBase never updates this flag.
            IsContainerPressed = element.IsPressed;
        }
    }
}

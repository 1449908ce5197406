/*
 * Gives any FrameworkElement an attached IsPressed flag. It turns true on a mouse, touch or stylus
 * press, and false on release or when the pointer leaves. Setting the attached EnableIsPressed to
 * true hooks the input events and setting it to false unhooks them, so IsPressed is kept up to
 * date only while enabled.
 */
using System.Windows;
using System.Windows.Input;

namespace Quavilor.GaldaRio.WPF.AttachedProperties
{
    internal class ListBoxItemProperties
    {
        /// <summary>
        /// Defaults to false. Only the input handlers below write it, and only while
        /// EnableIsPressed is true.
        /// </summary>
        public static readonly DependencyProperty IsPressedProperty =
            DependencyProperty.RegisterAttached("IsPressed",
                                                typeof(bool),
                                                typeof(ListBoxItemProperties),
                                                new PropertyMetadata(false));

        public static void SetIsPressed(DependencyObject element, bool value) =>
            element.SetValue(IsPressedProperty, value);

        public static bool GetIsPressed(DependencyObject element) =>
            (bool)element.GetValue(IsPressedProperty);

        public static readonly DependencyProperty EnableIsPressedProperty =
            DependencyProperty.RegisterAttached("EnableIsPressed",
                                                typeof(bool),
                                                typeof(ListBoxItemProperties),
                                                new PropertyMetadata(false, EnableIsPressedPropertyChangedCallback));

        public static void SetEnableIsPressed(DependencyObject element, bool value) =>
            element.SetValue(EnableIsPressedProperty, value);

        public static bool GetEnableIsPressed(DependencyObject element) =>
            (bool)element.GetValue(EnableIsPressedProperty);

        /// <summary>
        /// WPF calls this only when the value actually changes, so each enable or disable adds or
        /// removes the handlers once. Targets that are not a FrameworkElement are ignored.
        /// </summary>
        public static void EnableIsPressedPropertyChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            FrameworkElement element = obj as FrameworkElement;

            if (element == null)
            {
                return;
            }

            // If the new value's text form is not a boolean, the handlers are left untouched.
            if (!bool.TryParse(args.NewValue.ToString(), out bool isEnabled))
            {
                return;
            }

            if (isEnabled)
            {
                element.MouseDown += SourceElement_Pressed;
                element.TouchDown += SourceElement_Pressed;
                element.StylusDown += SourceElement_Pressed;

                element.MouseUp += SourceElement_Released;
                element.TouchUp += SourceElement_Released;
                element.StylusUp += SourceElement_Released;

                // Leaving counts as a release, so IsPressed does not stay true when the pointer is
                // released outside the element.
                element.MouseLeave += SourceElement_Released;
                element.TouchLeave += SourceElement_Released;
                element.StylusLeave += SourceElement_Released;
            }
            else
            {
                element.MouseDown -= SourceElement_Pressed;
                element.TouchDown -= SourceElement_Pressed;
                element.StylusDown -= SourceElement_Pressed;

                element.MouseUp -= SourceElement_Released;
                element.TouchUp -= SourceElement_Released;
                element.StylusUp -= SourceElement_Released;

                element.MouseLeave -= SourceElement_Released;
                element.TouchLeave -= SourceElement_Released;
                element.StylusLeave -= SourceElement_Released;
            }
        }

        /// <summary>
        /// One handler serves all three devices, because mouse, touch and stylus event args all
        /// derive from InputEventArgs.
        /// </summary>
        private static void SourceElement_Pressed(object sender, InputEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;

            if (element == null)
            {
                return;
            }

            element.SetValue(IsPressedProperty, true);
        }

        /// <summary>
        /// Also bound to the leave events, so it sets false even when the element was not pressed.
        /// </summary>
        private static void SourceElement_Released(object sender, InputEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;

            if (element == null)
            {
                return;
            }

            element.SetValue(IsPressedProperty, false);
        }
    }
}

/*
 * Declares attached properties that store scroll bar appearance values: track visibility and thumb
 * width, height and corner radii. None of them has a change callback, validation or coercion. Each
 * value is kept exactly as set and has an effect only where something reads it.
 */
using System.Windows;

namespace Quavilor.GaldaRio.WPF.AttachedProperties
{
    public class ScrollBarProperties
    {
        /// <summary>
        /// Defaults to Collapsed. The owner type in the registration is this class, not ScrollBar.
        /// </summary>
        public static readonly DependencyProperty TrackVisibilityProperty =
            DependencyProperty.RegisterAttached("TrackVisibility",
                                                typeof(Visibility),
                                                typeof(ScrollBarProperties),
                                                new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// The getter casts straight to Visibility, matching the registered type.
        /// </summary>
        public static Visibility GetTrackVisibility(DependencyObject obj) =>
            (Visibility)obj.GetValue(TrackVisibilityProperty);

        public static void SetTrackVisibility(DependencyObject obj, Visibility value) =>
            obj.SetValue(TrackVisibilityProperty, value);

        /// <summary>
        /// Defaults to 0. The cast to double is needed because a plain 0 literal is an int and
        /// would not match the registered double type.
        /// </summary>
        public static readonly DependencyProperty ThumbWidthProperty =
            DependencyProperty.RegisterAttached("ThumbWidth",
                                                typeof(double),
                                                typeof(ScrollBarProperties),
                                                new PropertyMetadata((double)0));

        public static double GetThumbWidth(DependencyObject obj) =>
            (double)obj.GetValue(ThumbWidthProperty);

        public static void SetThumbWidth(DependencyObject obj, double value) =>
            obj.SetValue(ThumbWidthProperty, value);

        /// <summary>
        /// Also defaults to 0 and accepts any double, negative or NaN included, because no
        /// validation callback is registered.
        /// </summary>
        public static readonly DependencyProperty ThumbHeightProperty =
            DependencyProperty.RegisterAttached("ThumbHeight",
                                                typeof(double),
                                                typeof(ScrollBarProperties),
                                                new PropertyMetadata((double)0));

        public static double GetThumbHeight(DependencyObject obj) =>
            (double)obj.GetValue(ThumbHeightProperty);

        public static void SetThumbHeight(DependencyObject obj, double value) =>
            obj.SetValue(ThumbHeightProperty, value);

        /// <summary>
        /// Horizontal corner radius of the thumb, default 0, paired with ThumbRadiusY.
        /// </summary>
        public static readonly DependencyProperty ThumbRadiusXProperty =
            DependencyProperty.RegisterAttached("ThumbRadiusX",
                                                typeof(double),
                                                typeof(ScrollBarProperties),
                                                new PropertyMetadata((double)0));

        public static double GetThumbRadiusX(DependencyObject obj) =>
            (double)obj.GetValue(ThumbRadiusXProperty);

        public static void SetThumbRadiusX(DependencyObject obj, double value) =>
            obj.SetValue(ThumbRadiusXProperty, value);

        /// <summary>
        /// Vertical counterpart of ThumbRadiusX, with the same default of 0.
        /// </summary>
        public static readonly DependencyProperty ThumbRadiusYProperty =
            DependencyProperty.RegisterAttached("ThumbRadiusY",
                                                typeof(double),
                                                typeof(ScrollBarProperties),
                                                new PropertyMetadata((double)0));

        public static double GetThumbRadiusY(DependencyObject obj) =>
            (double)obj.GetValue(ThumbRadiusYProperty);

        public static void SetThumbRadiusY(DependencyObject obj, double value) =>
            obj.SetValue(ThumbRadiusYProperty, value);
    }
}

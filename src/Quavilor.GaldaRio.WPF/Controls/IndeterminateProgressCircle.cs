/*
 * Draws an indeterminate spinner: a template grid holding four ellipses rotates continuously while
 * each ellipse's margin pulses between a small and a large offset. CircleSize chooses the grid
 * size and scales the ellipse diameter and offsets from one set of base values. OnApplyTemplate
 * and size changes run the same steps: size the grid, build fresh animations from those sizes,
 * then start them if the control is visible. Visibility changes start and stop the animations,
 * which are kept in fields. Before the template is applied every step returns early or does
 * nothing, so setting a size early has no effect until OnApplyTemplate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace Quavilor.GaldaRio.WPF.Controls
{
    public class IndeterminateProgressCircle : UserControl
    {
        /// <summary>
        /// These factors multiply the base ellipse constants below. Small and Unknown use 1, so
        /// XLarge gives a diameter of 4.5 × 3.75 = 16.875 and offsets of 3.75 and 22.5.
        /// </summary>
        private const double _scaleXLarge = 3.75d;
        private const double _scaleLarge = 2.5d;
        private const double _scaleMedium = 2d;
        private const double _scaleSmall = 1d;
        private const double _scaleSmallTitle = 0.67d;

        /// <summary>
        /// Grid sizes are set directly, not derived. For XLarge, Large and Medium they equal 24
        /// times the scale (90, 60, 48), while SmallTitle pairs 18 with a scale of 0.67.
        /// </summary>
        private const double _gridSizeXLarge = 90d;
        private const double _gridSizeLarge = 60d;
        private const double _gridSizeMedium = 48d;
        private const double _gridSizeSmall = 24d;
        private const double _gridSizeSmallTitle = 18d;

        /// <summary>
        /// Values at scale 1: the ellipse diameter and the two uniform margins the bounce swings
        /// between.
        /// </summary>
        private const double _ellipseBaseSize = 4.5d;
        private const double _ellipseBaseMinOffset = 1d;
        private const double _ellipseBaseMaxOffset = 6d;


        /// <summary>
        /// The default Unknown does not raise OnCircleSizeChanged, so until a value is set the
        /// sizing comes from OnApplyTemplate, which treats Unknown like Small.
        /// </summary>
        public static readonly DependencyProperty CircleSizeProperty =
        DependencyProperty.Register("CircleSize", typeof(ProgressCircleSize), typeof(IndeterminateProgressCircle), new PropertyMetadata(ProgressCircleSize.Unknown, OnCircleSizeChanged));

        /// <summary>
        /// Set by UpdateCircleScale for each size. The offset pair is copied into the bounce
        /// keyframes when they are built.
        /// </summary>
        internal static readonly DependencyProperty EllipseDiameterProperty =
        DependencyProperty.Register(nameof(EllipseDiameter), typeof(double), typeof(IndeterminateProgressCircle), new PropertyMetadata(0d));

        internal static readonly DependencyProperty EllipseMinOffsetProperty =
        DependencyProperty.Register(nameof(EllipseMinOffset), typeof(double), typeof(IndeterminateProgressCircle), new PropertyMetadata(0d));

        internal static readonly DependencyProperty EllipseMaxOffsetProperty =
        DependencyProperty.Register(nameof(EllipseMaxOffset), typeof(double), typeof(IndeterminateProgressCircle), new PropertyMetadata(0d));

        public static readonly DependencyProperty PointForegroundProperty = DependencyProperty.Register(nameof(PointForeground), typeof(SolidColorBrush), typeof(IndeterminateProgressCircle), new PropertyMetadata(null));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(IndeterminateProgressCircle), new PropertyMetadata(string.Empty));

        public ProgressCircleSize CircleSize
        {
            get => (ProgressCircleSize)GetValue(CircleSizeProperty);
            set => SetValue(CircleSizeProperty, value);
        }

        private static void OnCircleSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // If the template is not applied yet, _rootGrid is null, so sizing and preparation
            // return early and the null-conditional animation calls do nothing.
            if (d is IndeterminateProgressCircle indeterminateProgressCircleControl)
            {
                // Stop runs first so the clock is cleared on the current RotateTransform before
                // PrepareRotateAnimation replaces it with a new instance.
                indeterminateProgressCircleControl.StopAnimation();
                // Must precede PrepareAnimation, because the keyframes copy EllipseMinOffset and
                // EllipseMaxOffset when created. In the other order the bounce would use the
                // previous size's offsets.
                indeterminateProgressCircleControl.UpdateCircleScale();
                indeterminateProgressCircleControl.PrepareAnimation();
                // Runs only while shown, as in OnApplyTemplate; IsVisibleChanged starts it later.
                if (indeterminateProgressCircleControl.IsVisible)
                {
                    indeterminateProgressCircleControl.BeginAnimation();
                }
            }
        }

        internal double EllipseDiameter
        {
            get => (double)GetValue(EllipseDiameterProperty);
            set => SetValue(EllipseDiameterProperty, value);
        }

        internal double EllipseMinOffset
        {
            get => (double)GetValue(EllipseMinOffsetProperty);
            set => SetValue(EllipseMinOffsetProperty, value);
        }

        internal double EllipseMaxOffset
        {
            get => (double)GetValue(EllipseMaxOffsetProperty);
            set => SetValue(EllipseMaxOffsetProperty, value);
        }

        public SolidColorBrush PointForeground
        {
            get => (SolidColorBrush)GetValue(PointForegroundProperty);
            set => SetValue(PointForegroundProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// Template parts and animation objects shared by the prepare, begin and stop methods. They
        /// stay null until OnApplyTemplate finds the parts.
        /// </summary>
        private Grid _rootGrid;

        private Ellipse _ellipse1, _ellipse2, _ellipse3, _ellipse4;

        private RotateTransform _rotateTransform;
        private DoubleAnimation _rotateAnimation;
        private ThicknessAnimationUsingKeyFrames _thicknessAnimation;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The as casts give null when a part is missing or has another type. Without
            // PART_RootGrid nothing is sized or prepared, and missing ellipses are skipped when
            // animating.
            _rootGrid = GetTemplateChild("PART_RootGrid") as Grid;
            _ellipse1 = GetTemplateChild("Ellipse1") as Ellipse;
            _ellipse2 = GetTemplateChild("Ellipse2") as Ellipse;
            _ellipse3 = GetTemplateChild("Ellipse3") as Ellipse;
            _ellipse4 = GetTemplateChild("Ellipse4") as Ellipse;

            IsVisibleChanged += IndeterminateProgressCircle_IsVisibleChanged;

            UpdateCircleScale();
            PrepareAnimation();

            if (IsVisible)
            {
                BeginAnimation();
            }
        }

        /// <summary>
        /// Sets the grid size and the three ellipse values for the current CircleSize. For example,
        /// Medium gives a 48 grid, diameter 9 and offsets 2 and 12.
        /// </summary>
        private void UpdateCircleScale()
        {
            if (_rootGrid is null)
            {
                return;
            }

            // A value matching none of these cases leaves the grid size and ellipse values as they
            // were.
            switch (CircleSize)
            {
                case ProgressCircleSize.Unknown:
                    _rootGrid.Width = _gridSizeSmall;
                    _rootGrid.Height = _gridSizeSmall;
                    EllipseDiameter = _ellipseBaseSize;
                    EllipseMinOffset = _ellipseBaseMinOffset;
                    EllipseMaxOffset = _ellipseBaseMaxOffset;
                    break;

                case ProgressCircleSize.XLarge:
                    _rootGrid.Width = _gridSizeXLarge;
                    _rootGrid.Height = _gridSizeXLarge;
                    EllipseDiameter = _ellipseBaseSize * _scaleXLarge;
                    EllipseMinOffset = _ellipseBaseMinOffset * _scaleXLarge;
                    EllipseMaxOffset = _ellipseBaseMaxOffset * _scaleXLarge;
                    break;

                case ProgressCircleSize.Large:
                    _rootGrid.Width = _gridSizeLarge;
                    _rootGrid.Height = _gridSizeLarge;
                    EllipseDiameter = _ellipseBaseSize * _scaleLarge;
                    EllipseMinOffset = _ellipseBaseMinOffset * _scaleLarge;
                    EllipseMaxOffset = _ellipseBaseMaxOffset * _scaleLarge;
                    break;

                case ProgressCircleSize.Medium:
                    _rootGrid.Width = _gridSizeMedium;
                    _rootGrid.Height = _gridSizeMedium;
                    EllipseDiameter = _ellipseBaseSize * _scaleMedium;
                    EllipseMinOffset = _ellipseBaseMinOffset * _scaleMedium;
                    EllipseMaxOffset = _ellipseBaseMaxOffset * _scaleMedium;
                    break;

                case ProgressCircleSize.Small:
                    _rootGrid.Width = _gridSizeSmall;
                    _rootGrid.Height = _gridSizeSmall;
                    EllipseDiameter = _ellipseBaseSize;
                    EllipseMinOffset = _ellipseBaseMinOffset;
                    EllipseMaxOffset = _ellipseBaseMaxOffset;
                    break;

                case ProgressCircleSize.SmallTitle:
                    _rootGrid.Width = _gridSizeSmallTitle;
                    _rootGrid.Height = _gridSizeSmallTitle;
                    EllipseDiameter = _ellipseBaseSize * _scaleSmallTitle;
                    EllipseMinOffset = _ellipseBaseMinOffset * _scaleSmallTitle;
                    EllipseMaxOffset = _ellipseBaseMaxOffset * _scaleSmallTitle;
                    break;
            }
        }

        private void PrepareAnimation()
        {
            if(_rootGrid is null)
            {
                return;
            }

            PrepareRotateAnimation();
            PrepareBounceAnimation();
        }

        private void PrepareRotateAnimation()
        {
            // A new transform is created on each call and assigned to the grid, replacing any
            // earlier one.
            _rotateTransform = new RotateTransform
            {
                Angle = 0d
            };
            _rootGrid.RenderTransform = _rotateTransform;

            // Makes one full turn per second, repeating. The bounce below also lasts one second
            // per cycle, so the two stay in step.
            _rotateAnimation = new DoubleAnimation(0, 360, new Duration(new TimeSpan(0, 0, 1)))
            {
                RepeatBehavior = RepeatBehavior.Forever,
            };
        }

        private void PrepareBounceAnimation()
        {
            _thicknessAnimation = new ThicknessAnimationUsingKeyFrames
            {
                RepeatBehavior = RepeatBehavior.Forever,
            };

            // With no keyframe at time zero, each cycle starts from the ellipse's base margin,
            // eases out to the max offset at 500 ms and back to the min offset at 1 s. For Medium
            // that is a uniform margin of 12 at 500 ms and 2 at 1 s.
            SplineThicknessKeyFrame growAnimation = new SplineThicknessKeyFrame(new Thickness(EllipseMaxOffset), KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(500)), new KeySpline(0.33d, 0, 0.3d, 1));
            SplineThicknessKeyFrame shrinkAnimation = new SplineThicknessKeyFrame(new Thickness(EllipseMinOffset), KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1)), new KeySpline(0.33d, 0, 0.3d, 1));

            _thicknessAnimation.KeyFrames.Add(growAnimation);
            _thicknessAnimation.KeyFrames.Add(shrinkAnimation);
        }

        /// <summary>
        /// One timeline is handed to all four ellipses, and each call creates its own clock.
        /// Calling again replaces any running animation on that property instead of stacking.
        /// </summary>
        private void BeginAnimation()
        {
            _rotateTransform?.BeginAnimation(RotateTransform.AngleProperty, _rotateAnimation);
            _ellipse1?.BeginAnimation(Ellipse.MarginProperty, _thicknessAnimation);
            _ellipse2?.BeginAnimation(Ellipse.MarginProperty, _thicknessAnimation);
            _ellipse3?.BeginAnimation(Ellipse.MarginProperty, _thicknessAnimation);
            _ellipse4?.BeginAnimation(Ellipse.MarginProperty, _thicknessAnimation);
        }

        /// <summary>
        /// Passing null removes the animation, so the angle and margins return to their base
        /// values.
        /// </summary>
        private void StopAnimation()
        {
            _rotateTransform?.BeginAnimation(RotateTransform.AngleProperty, null);
            _ellipse1?.BeginAnimation(Ellipse.MarginProperty, null);
            _ellipse2?.BeginAnimation(Ellipse.MarginProperty, null);
            _ellipse3?.BeginAnimation(Ellipse.MarginProperty, null);
            _ellipse4?.BeginAnimation(Ellipse.MarginProperty, null);
        }

        private void IndeterminateProgressCircle_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // e.NewValue holds the new IsVisible value. A hidden control stops its clocks, and
            // showing it again starts the animations anew.
            if ((bool)e.NewValue)
            {
                BeginAnimation();
            }
            else
            {
                StopAnimation();
            }
        }
    }
}

/*
 * Draws a progress ring: a full background arc, plus a foreground arc whose sweep follows Value as
 * a percentage. OnApplyTemplate looks up the template parts. UpdateCircleScale sets the grid size
 * and the shared _radius and _thickness from CircleSize. Draw then places the arcs and end
 * ellipses from those fields. A Value change only redraws, a CircleSize change rescales and then
 * redraws, and Loaded does both. Draw and UpdateCircleScale return early until the grid part is
 * found, and Draw then expects every other part to exist.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Quavilor.GaldaRio.WPF.Controls;

public class ProgressCircle : UserControl
{
    public ProgressCircle()
    {
        // Loaded does the first scale and draw, because property changes made before the template
        // is applied return early without drawing.
        Loaded += ProgressCircle_Loaded;
    }

    #region Value

    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(ProgressCircle), 
        new PropertyMetadata(0.0, OnValueChanged));

    public double Value
    {
        get => (double)GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    /// <summary>
    /// Redraws only and reuses the radius and thickness from the last UpdateCircleScale call.
    /// </summary>
    private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is ProgressCircle circle)
        {
            circle.Draw();
        }
    }

    #endregion

    #region CircleSize

    /// <summary>
    /// The default is Unknown, which UpdateCircleScale sizes exactly like Small.
    /// </summary>
    public static readonly DependencyProperty CircleSizeProperty = DependencyProperty.Register("CircleSize", 
        typeof(ProgressCircleSize), typeof(ProgressCircle), new PropertyMetadata(ProgressCircleSize.Unknown, OnCircleSizeChanged));
    public ProgressCircleSize CircleSize
    {
        get => (ProgressCircleSize)GetValue(CircleSizeProperty);
        set => SetValue(CircleSizeProperty, value);
    }

    /// <summary>
    /// The order matters here: Draw reads _radius and _thickness, so the scale must be updated
    /// first.
    /// </summary>
    private static void OnCircleSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is ProgressCircle circle)
        {
            circle.UpdateCircleScale();
            circle.Draw();
        }
    }

    #endregion

    #region Text

    public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(ProgressCircle),
        new PropertyMetadata(string.Empty));

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    #endregion

    #region Variable

    /// <summary>
    /// These are the outer radii of the grid for each size. The ring's centerline radius is this
    /// value minus half the stroke thickness, so the stroke stays inside the grid.
    /// </summary>
    private const double _radiusSizeXLarge = 45;
    private const double _radiusSizeLarge = 30;
    private const double _radiusSizeMedium = 24;
    private const double _radiusSizeSmall = 12;
    private const double _radiusSizeSmallTitle = 8;

    private const double _thicknessSizeXLarge = 15;
    private const double _thicknessSizeLarge = 10;
    private const double _thicknessSizeMedium = 8;
    private const double _thicknessSizeSmall = 4;
    private const double _thicknessSizeSmallTitle = 2.67;

    /// <summary>
    /// Multiplying degrees by this factor converts them to radians.
    /// </summary>
    private const double _radian = Math.PI / 180;

    /// <summary>
    /// Holds the centerline radius and stroke thickness of the ring. UpdateCircleScale sets them,
    /// and they stay zero until then.
    /// </summary>
    private double _radius;
    private double _thickness;

    private Grid? _circleGrid;
    private Path? _outerPath;
    private PathFigure? _outerPathFigure;
    private ArcSegment? _outerArcSegment;
    private Path? _innerPath;
    private PathFigure? _innerPathFigure;
    private ArcSegment? _innerArcSegment;
    private EllipseGeometry? _startEllipse;
    private EllipseGeometry? _endEllipse;

    #endregion

    /// <summary>
    /// Each part is cast with as, so a part that is missing or has the wrong type leaves its field
    /// null.
    /// </summary>
    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        _circleGrid = GetTemplateChild("PART_CircleGrid") as Grid;
        _outerPath = GetTemplateChild("PART_OuterPath") as Path;
        _outerPathFigure = GetTemplateChild("PART_OuterPathFigure") as PathFigure;
        _outerArcSegment = GetTemplateChild("PART_OuterArcSegment") as ArcSegment;
        _innerPath = GetTemplateChild("PART_InnerPath") as Path;
        _innerPathFigure = GetTemplateChild("PART_InnerPathFigure") as PathFigure;
        _innerArcSegment = GetTemplateChild("PART_InnerArcSegment") as ArcSegment;
        _startEllipse = GetTemplateChild("PART_StartEllipse") as EllipseGeometry;
        _endEllipse = GetTemplateChild("PART_EndEllipse") as EllipseGeometry;
    }

    private void Draw()
    {
        if(_circleGrid == null)
        {
            return;
        }

        // The center comes from the grid's explicit Width and Height, and UpdateCircleScale is
        // what sets those.
        var center = new Point(_circleGrid.Width / 2, _circleGrid.Height / 2);
        var angle = GetAngle();

        // Both arcs start at the top of the circle.
        var startPoint = new Point(center.X, center.Y - _radius);

        // The path covers the diameter plus one stroke thickness, so half the stroke fits on each
        // side of the centerline.
        _outerPath!.Width = _radius * 2 + _thickness;
        _outerPath.Height = _radius * 2 + _thickness;
        _outerPath.StrokeThickness = _thickness;

        _outerPathFigure!.StartPoint = startPoint;
        _outerPathFigure.IsClosed = false;


        _outerArcSegment!.IsLargeArc = true;
        // The background arc ends at 359.999 degrees instead of 360, because an arc whose end
        // point equals its start point draws nothing.
        _outerArcSegment.Point = ScaleUnitCirclePoint(center, 359.999, _radius);
        _outerArcSegment.Size = new Size(_radius, _radius);
        _outerArcSegment.SweepDirection = SweepDirection.Clockwise;


        _innerPath!.Width = _radius * 2 + _thickness;
        _innerPath.Height = _radius * 2 + _thickness;
        _innerPath.StrokeThickness = _thickness;

        _innerPathFigure!.StartPoint = startPoint;
        _innerPathFigure.IsClosed = false;

        // An arc past 180 degrees needs the large-arc flag. For example, Value 75 gives 270
        // degrees, so the flag is true and the end point lands at the 9 o'clock position.
        _innerArcSegment!.IsLargeArc = angle > 180;
        _innerArcSegment.Point = ScaleUnitCirclePoint(center, angle, _radius);
        _innerArcSegment.Size = new Size(_radius, _radius);
        _innerArcSegment.SweepDirection = SweepDirection.Clockwise;

        // The end ellipse is centered one unit away from the arc's end point, along (cos, sin) of
        // the same angle.
        var endX = _innerArcSegment.Point.X + Math.Cos(_radian * angle);
        var endY = _innerArcSegment.Point.Y + Math.Sin(_radian * angle);

        _startEllipse!.Center = startPoint;
        // Both ellipses have zero radius, so each one is a single point.
        _startEllipse.RadiusX = 0;
        _startEllipse.RadiusY = 0;

        _endEllipse!.Center = new Point(endX, endY);
        _endEllipse.RadiusX = 0;
        _endEllipse.RadiusY = 0;
    }

    private void UpdateCircleScale()
    {
        if (_circleGrid == null)
        {
            return;
        }

        // Example: Medium gives a 48 by 48 grid with thickness 8 and radius 24 - 4 = 20, so the
        // outer edge of the stroke meets the grid edge. An enum value not listed here leaves the
        // size and the fields unchanged.
        switch (CircleSize)
        {
            case ProgressCircleSize.Unknown:
            {
                _circleGrid.Width = _radiusSizeSmall * 2;
                _circleGrid.Height = _radiusSizeSmall * 2;
                _radius = _radiusSizeSmall - _thicknessSizeSmall / 2;
                _thickness = _thicknessSizeSmall;
                break;
            }
            case ProgressCircleSize.XLarge:
            {
                _circleGrid.Width = _radiusSizeXLarge * 2;
                _circleGrid.Height = _radiusSizeXLarge * 2;
                _radius = _radiusSizeXLarge - _thicknessSizeXLarge / 2;
                _thickness = _thicknessSizeXLarge;
                break;
            }
            case ProgressCircleSize.Large:
            {
                _circleGrid.Width = _radiusSizeLarge * 2;
                _circleGrid.Height = _radiusSizeLarge * 2;
                _radius = _radiusSizeLarge - _thicknessSizeLarge / 2;
                _thickness = _thicknessSizeLarge;
                break;
            }
            case ProgressCircleSize.Medium:
            {
                _circleGrid.Width = _radiusSizeMedium * 2;
                _circleGrid.Height = _radiusSizeMedium * 2;
                _radius = _radiusSizeMedium - _thicknessSizeMedium / 2;
                _thickness = _thicknessSizeMedium;
                break;
            }

            case ProgressCircleSize.Small:
            {
                _circleGrid.Width = _radiusSizeSmall * 2;
                _circleGrid.Height = _radiusSizeSmall * 2;
                _radius = _radiusSizeSmall - _thicknessSizeSmall / 2;
                _thickness = _thicknessSizeSmall;
                break;
            }
            case ProgressCircleSize.SmallTitle:
            {
                _circleGrid.Width = _radiusSizeSmallTitle * 2;
                _circleGrid.Height = _radiusSizeSmallTitle * 2;
                _radius = _radiusSizeSmallTitle - _thicknessSizeSmallTitle / 2;
                _thickness = _thicknessSizeSmallTitle;
                break;
            }
        }
    }

    /// <summary>
    /// Value is read as a percent, so 50 gives 180 degrees. Values of 100 or more are clamped to
    /// 359.999 so the arc stays drawable, while negative values are not clamped.
    /// </summary>
    private double GetAngle()
    {
        var angle = Value / 100 * 360;
        if(angle >= 360)
        {
            angle = 359.999;
        }

        return angle;
    }

    /// <summary>
    /// The angle runs clockwise from the top: x uses sin and y subtracts cos because WPF's y axis
    /// points down. For example, 90 degrees at radius 20 gives (origin.X + 20, origin.Y).
    /// </summary>
    private Point ScaleUnitCirclePoint(Point origin, double angle,double radius)
    {
        return new Point(origin.X + Math.Sin(_radian * angle) * radius,
            origin.Y - Math.Cos(_radian * angle) * radius);
    }

    private void ProgressCircle_Loaded(object sender, RoutedEventArgs e)
    {
        UpdateCircleScale();
        Draw();
    }
}

/*
 * A Slider for the color picker that passes its GradientRightColor to a TransparencyOverlayControl
 * in its template and holds touch capture between touch down and touch up. The TouchDown and
 * TouchUp handlers share _isTouchDownCaptured, so capture is released only for a press that this
 * control actually captured. Type defaults to Opacity.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Quavilor.GaldaRio.WPF.Controls.ColorPickerPrimitives
{
	internal partial class ColorPickerSlider : Slider
	{
		/// <summary>
		/// Set only when CaptureTouch succeeded, so TouchUp releases only capture it holds.
		/// </summary>
		private bool _isTouchDownCaptured;

		public ColorPickerSlider()
		{
			InitializeComponent();
		}

		internal Color GradientRightColor
		{
			get { return (Color)GetValue(GradientRightColorProperty); }
			set { SetValue(GradientRightColorProperty, value); }
		}

		internal static readonly DependencyProperty GradientRightColorProperty =
			DependencyProperty.Register(
				"GradientRightColor", 
				typeof(Color), 
				typeof(ColorPickerSlider),
				new PropertyMetadata(Colors.Black, OnGradientRightColorChanged));

		static void OnGradientRightColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ColorPickerSlider slider = d as ColorPickerSlider;

			if (slider == null)
			{
				return;
			}

			// With no template there is no overlay part to update yet. This callback runs only
			// when the value changes, so a color set at this point is not sent to the overlay
			// later by this code.
			if (slider.Template == null)
				return;

			var transparencyOverlayControl = slider.GetTemplateChild("part_transparencyOverlayControl") as TransparencyOverlayControl;
			if (transparencyOverlayControl != null)
			{
				transparencyOverlayControl.TargetColor = (Color)e.NewValue;
			}
		}

		internal ColorPickerSliderTypes Type
		{
			get { return (ColorPickerSliderTypes)GetValue(TypeProperty); }
			set { SetValue(TypeProperty, value); }
		}

		internal static readonly DependencyProperty TypeProperty =
			DependencyProperty.Register(
				"Type", 
				typeof(ColorPickerSliderTypes), 
				typeof(ColorPickerSlider),
				new PropertyMetadata(ColorPickerSliderTypes.Opacity));

		private void ColorPickerSlider_TouchDown(object sender, TouchEventArgs e)
		{
			FrameworkElement element = sender as FrameworkElement;

			if (element == null || e == null)
			{
				return;
			}

			// The event is marked handled only on a successful capture, so a failed capture is
			// left to the Slider's own handling.
			if (element.CaptureTouch(e.TouchDevice))
			{
				_isTouchDownCaptured = true;
				e.Handled = true;
			}
		}

		private void ColorPickerSlider_TouchUp(object sender, TouchEventArgs e)
		{
			FrameworkElement element = sender as FrameworkElement;

			if (element == null || e == null)
			{
				return;
			}

			// A touch up with no earlier captured touch down does nothing and stays unhandled.
			if (_isTouchDownCaptured)
			{
				element.ReleaseTouchCapture(e.TouchDevice);
				_isTouchDownCaptured = false;
				e.Handled = true;
			}
		}
	}
}

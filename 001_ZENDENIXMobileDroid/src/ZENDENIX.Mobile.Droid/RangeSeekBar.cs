/*
 * Turns a touch into a position from 0 to 1 across the padded width. It maps that position to a
 * value through the interpolator, or along a straight line between the absolute bounds. Down picks
 * the nearer thumb and Move drags it. Up or Cancel moves it once more, releases it and reports
 * both values.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace ZENDENIX.Mobile.Droid
{
	/// <summary>
	/// A slider with two thumbs that selects a range between its absolute bounds. Dragging a thumb moves it along the values its
	/// <see cref="ValueInterpolator"/> allows; <see cref="ValuesUpdated"/> is raised when the thumb is let go.
	/// Setting the selected values from code keeps them as given and raises nothing.
	/// </summary>
	public class RangeSeekBar : View
	{
		private double absoluteMinValue;
		/// <summary>
		/// By default the range is 0 to 100, with the whole range selected until SetAbsoluteBounds
		/// is called.
		/// </summary>
		private double absoluteMaxValue = 100;
		private double selectedMinValue;
		private double selectedMaxValue = 100;
		private Thumb pressedThumb = Thumb.None;

		private enum Thumb
		{
			None,
			Min,
			Max
		}

		protected RangeSeekBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public RangeSeekBar(Context context) : base(context)
		{
		}

		public RangeSeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public RangeSeekBar(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
		}

		public event EventHandler<ValuesUpdatedEventArgs> ValuesUpdated;

		public IValueInterpolator ValueInterpolator { get; set; }

		public double AbsoluteMinValue => absoluteMinValue;

		public double AbsoluteMaxValue => absoluteMaxValue;

		public double SelectedMinValue
		{
			get => selectedMinValue;
			// Clamped to the current absolute bounds only; keeping the min at or below the max is
			// enforced only while dragging.
			set => selectedMinValue = Clamp(value);
		}

		public double SelectedMaxValue
		{
			get => selectedMaxValue;
			set => selectedMaxValue = Clamp(value);
		}

		/// <summary>
		/// Resets the selection to the full new range, so set the bounds first and the selected
		/// values after.
		/// </summary>
		public void SetAbsoluteBounds(double minValue, double maxValue)
		{
			absoluteMinValue = minValue;
			absoluteMaxValue = maxValue;
			selectedMinValue = minValue;
			selectedMaxValue = maxValue;
		}

		public override bool OnTouchEvent(MotionEvent e)
		{
			// When the bar is disabled or not yet laid out, the touch goes to the base view.
			if (!Enabled || Width <= 0)
			{
				return base.OnTouchEvent(e);
			}

			// Example: width 220 with padding 10 on each side, and a touch at x=60, gives
			// (60-10)/200 = 0.25. Touches in the padding clamp to 0 or 1, and Max(1, …) avoids
			// dividing by a zero-width track.
			var normalized = Math.Max(0d, Math.Min(1d, (e.GetX() - PaddingLeft) / Math.Max(1d, Width - PaddingLeft - PaddingRight)));

			switch (e.ActionMasked)
			{
				case MotionEventActions.Down:
					var toMin = Math.Abs(normalized - ToNormalized(selectedMinValue));
					var toMax = Math.Abs(normalized - ToNormalized(selectedMaxValue));
					// When the two thumbs sit at the same spot, a touch left of them takes the min
					// thumb and any other touch takes the max thumb, so overlapping thumbs can
					// still be pulled apart.
					pressedThumb = toMin < toMax || (toMin == toMax && normalized < ToNormalized(selectedMinValue)) ? Thumb.Min : Thumb.Max;
					// Keeps a scrolling parent from taking over the drag; this is released again
					// on Up or Cancel.
					Parent?.RequestDisallowInterceptTouchEvent(true);
					MoveThumb(normalized);
					return true;

				case MotionEventActions.Move:
					if (pressedThumb == Thumb.None)
					{
						return false;
					}
					MoveThumb(normalized);
					return true;

				case MotionEventActions.Up:
				case MotionEventActions.Cancel:
					if (pressedThumb == Thumb.None)
					{
						return false;
					}
					MoveThumb(normalized);
					pressedThumb = Thumb.None;
					Parent?.RequestDisallowInterceptTouchEvent(false);
					// Listeners are told only here, once per gesture, after the final move; a
					// Cancel reports as well.
					ValuesUpdated?.Invoke(this, new ValuesUpdatedEventArgs(selectedMinValue, selectedMaxValue));
					return true;
			}

			return base.OnTouchEvent(e);
		}

		private void MoveThumb(double normalized)
		{
			var value = ToValue(normalized);

			if (pressedThumb == Thumb.Min)
			{
				// Each thumb stops at the other thumb, so the selection cannot invert during a
				// drag.
				selectedMinValue = Math.Min(value, selectedMaxValue);
			}
			else if (pressedThumb == Thumb.Max)
			{
				selectedMaxValue = Math.Max(value, selectedMinValue);
			}

			Invalidate();
		}

		private double ToValue(double normalized)
		{
			var value = ValueInterpolator != null
				? ValueInterpolator.ToValue(normalized, absoluteMinValue, absoluteMaxValue)
				: absoluteMinValue + normalized * (absoluteMaxValue - absoluteMinValue);

			// The interpolator's result is clamped too, so a stop outside the absolute bounds
			// lands on the nearer bound.
			return Clamp(value);
		}

		private double ToNormalized(double value)
		{
			if (ValueInterpolator != null)
			{
				return ValueInterpolator.ToNormalized(value, absoluteMinValue, absoluteMaxValue);
			}

			return absoluteMaxValue > absoluteMinValue ? (value - absoluteMinValue) / (absoluteMaxValue - absoluteMinValue) : 0d;
		}

		private double Clamp(double value)
		{
			return Math.Max(absoluteMinValue, Math.Min(absoluteMaxValue, value));
		}

		/// <summary>
		/// Maps a thumb position (0 to 1 along the bar) to a value and back.
		/// </summary>
		public interface IValueInterpolator
		{
			double ToValue(double normalized, double absoluteMinValue, double absoluteMaxValue);

			double ToNormalized(double value, double absoluteMinValue, double absoluteMaxValue);
		}

		/// <summary>
		/// Spreads the given ascending stops evenly along the bar; a thumb always lands on a stop.
		/// </summary>
		public class RigidStopValueInterpolator : IValueInterpolator
		{
			private readonly int[] stops;

			public RigidStopValueInterpolator(int[] stops)
			{
				if (stops == null || stops.Length == 0)
				{
					throw new ArgumentException("At least one stop is needed", nameof(stops));
				}

				this.stops = stops;
			}

			public double ToValue(double normalized, double absoluteMinValue, double absoluteMaxValue)
			{
				if (stops.Length == 1)
				{
					return stops[0];
				}

				// Example with stops {0, 100, 250, 500}: position 0.5 gives 1.5, which Math.Round
				// takes to the even index 2, so 250; position 0.4 gives 1.2, so index 1 and 100.
				var index = (int)Math.Round(Math.Max(0d, Math.Min(1d, normalized)) * (stops.Length - 1));
				return stops[index];
			}

			public double ToNormalized(double value, double absoluteMinValue, double absoluteMaxValue)
			{
				if (stops.Length == 1 || value <= stops[0])
				{
					return 0d;
				}

				for (var i = 1; i < stops.Length; i++)
				{
					if (value <= stops[i])
					{
						// Values between two stops are placed linearly between their positions.
						// With the stops above, 175 lies halfway from 100 to 250, which gives (1 +
						// 0.5)/3 = 0.5.
						var fraction = (value - stops[i - 1]) / (stops[i] - stops[i - 1]);
						return (i - 1 + fraction) / (stops.Length - 1);
					}
				}

				return 1d;
			}
		}

		public class ValuesUpdatedEventArgs : EventArgs
		{
			public ValuesUpdatedEventArgs(double minimumValue, double maximumValue)
			{
				MinimumValue = minimumValue;
				MaximumValue = maximumValue;
			}

			public double MinimumValue { get; }

			public double MaximumValue { get; }
		}
	}
}

/*
 * Wraps a fan speed kept within 1 to 15, clamping every assignment; equality and hashing use the
 * stored value.
 */
using System;
using Prism.AppModel;

namespace Cyrivia.Models
{
	public class FanDeviceSpeed : IEquatable<FanDeviceSpeed>
	{
		private double _value;

		public double Value
		{
			get => _value;
			set => SetValueWithCoercing(value);
		}

		public const int Min = 1;
		public const int Max = 15;

		public static FanDeviceSpeed Low => new FanDeviceSpeed(Min);
		public static FanDeviceSpeed Medium => new FanDeviceSpeed(7);
		public static FanDeviceSpeed High => new FanDeviceSpeed(Max);

		/// <summary>
		/// Leaves Value at 0, below Min, until something is assigned.
		/// </summary>
		public FanDeviceSpeed() { }

		public FanDeviceSpeed(double value)
		{
			SetValueWithCoercing(value);
		}

		/// <summary>
		/// The early return needs newValue &gt;= Min, so a fresh instance holding 0 still gets
		/// clamped: new FanDeviceSpeed(0) stores 1, and 20 stores 15.
		/// </summary>
		private void SetValueWithCoercing(double newValue)
		{
			// No change.
			if (newValue == _value && newValue >= Min)
				return;

			if (newValue < Min)
				newValue = Min;
			else if (newValue > Max)
				newValue = Max;

			_value = newValue;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as FanDeviceSpeed);
		}

		public bool Equals(FanDeviceSpeed other)
		{
			return other != null &&
				   _value == other._value;
		}

		public override int GetHashCode()
		{
			return unchecked(1571931217 * -1521134295) + _value.GetHashCode();
		}

		#region Operators

		public static implicit operator FanDeviceSpeed(int value)
		{
			return new FanDeviceSpeed(value);
		}

		/// <summary>
		/// Truncates before clamping: 7.9 becomes 7.
		/// </summary>
		public static implicit operator FanDeviceSpeed(double value)
		{
			return new FanDeviceSpeed((int)value);
		}

		/// <summary>
		/// Returns a new instance and clamps the sum, so High + 1 stays 15.
		/// </summary>
		public static FanDeviceSpeed operator +(FanDeviceSpeed speed, int step)
		{
			return new FanDeviceSpeed(speed.Value)
			{
				Value = speed.Value + step
			};
		}

		#endregion
	}
}

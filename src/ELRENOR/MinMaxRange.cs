using System;
using UnityEngine;

namespace ELRENOR
{
	/// <summary>
	/// Shows a MinMaxRange in the inspector as a slider between min and max.
	/// </summary>
	public class MinMaxRangeAttribute : PropertyAttribute
	{
		public float minLimit, maxLimit;

		public MinMaxRangeAttribute(float min, float max)
		{
			minLimit = min;
			maxLimit = max;
		}
	}

	[Serializable]
	public class MinMaxRange
	{
		public float rangeStart, rangeEnd;

		/// <summary>
		/// A random number between rangeStart and rangeEnd, both included.
		/// </summary>
		public float Value
		{
			get { return UnityEngine.Random.Range(rangeStart, rangeEnd); }
		}
	}
}

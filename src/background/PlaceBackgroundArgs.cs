/*
 * A change request plus the resolved video clip or sprite asset.
 */
using UnityEngine;

namespace Background
{
	public class PlaceBackgroundArgs : ChangeBackgroundArgs
	{
		public Object typeData;

		public static PlaceBackgroundArgs FromChangeBackgroundArgsCopy(ChangeBackgroundArgs args)
		{
			// The cast returns the same instance and throws unless args is already a
			// PlaceBackgroundArgs.
			return (PlaceBackgroundArgs) args;
		}
	}
}

/*
 * Lets a place set the color of its image background.
 */
using UnityEngine;

namespace Background
{
	public interface IBGColorPlace
	{
		void ChangeImageBGColor(Color color);
	}
}

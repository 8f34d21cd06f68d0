/*
 * Lists transition kinds: a blink and four slide variants.
 */
namespace Background
{
	public enum BackgroundTransitionType
	{
		BLINK,
		TTB_SLIDE,
		RTL_SLIDE,
		BTT_SLIDE,
		LTR_SLIDE										
	}
}

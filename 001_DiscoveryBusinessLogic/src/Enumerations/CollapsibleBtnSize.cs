/*
 * Seven button sizes, from xxs at 0 to xxl at 6.
 */
namespace Discovery.BusinessLogic.Enumerations;

public enum CollapsibleBtnSize
{
	xxs,
	xs,
	s,
	m,
	l,
	xl,
	xxl
}

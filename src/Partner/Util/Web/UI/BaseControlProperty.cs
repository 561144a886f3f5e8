/*
 * Enumerates view control kinds, numbered from 1: TextBox, Hidden, Radio.
 */
namespace Partner.Util.Web.UI
{
	public enum ViewControlType
	{
		TextBox = 1,
		Hidden,
		Radio,
		
	}
}

/// <summary>
/// An empty class: only an empty public constructor, with no state or behavior.
/// </summary>
public class AppRuleHelperTxt
{
	public AppRuleHelperTxt()
	{
	}
}

/*
 * Names the follow-up action after saving, including three share targets.
 */
namespace WP7.Cydemex.UI
{
	public enum ActionAfterSave
	{
		NotDefined = 0,
		None = 1,
		OpenSharePage = 2,
		ShareOnFacebook = 3,
		ShareOnFlickr = 4,
		ShareOnTwitter = 5
	}
}

/*
 * Gives page-flavoured names to eleven TutorialManager element ids; TutorialSteps aliases the same
 * eleven constants, so a value changed in TutorialManager changes both. Names and targets do not
 * line up, as PersonalInformations points at Profiles_Nav.
 */
namespace Discovery.Client.Components.Tutorials
{
	/// <summary>
	/// Tutorial element ids as UserProfile's tour names them.
	/// </summary>
	public static class NavigationPages
	{
		public const int Home = TutorialManager.Header_Picto;
		public const int UserProfile = TutorialManager.PersonalInformations_Nav;
		public const int UserProfile_Admin = TutorialManager.PersonalInformations_Nav_Admin;
		public const int PreferencesCenter = TutorialManager.PreferencesCenter_Nav;
		public const int PreferencesCenter_Admin = TutorialManager.PreferencesCenter_Nav_Admin;
		public const int PersonalInformations = TutorialManager.Profiles_Nav;
		public const int PersonalInformations_Admin = TutorialManager.Profiles_Description_Admin;
		public const int UserList = TutorialManager.UserList_FilterHeader;
		public const int Profiles_Admin = TutorialManager.UserList_CreateUserButton;
		public const int ShowOtherUser = TutorialManager.UserList_ListButton;
		/// <summary>
		/// ClosePopover holds the id of the create-user modal step.
		/// </summary>
		public const int ClosePopover = TutorialManager.UserList_CreateUserModal;
	}
}

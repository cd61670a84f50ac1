/*
 * Gives left-menu and user-list names to the same eleven TutorialManager ids as NavigationPages,
 * so two names can point at one step: LeftMenuProfiles and PersonalInformations are both
 * Profiles_Nav.
 */
namespace Discovery.Client.Components.Tutorials
{
	/// <summary>
	/// Tutorial element ids as PreferencesCenter's tour names them.
	/// </summary>
	public static class TutorialSteps
	{
		public const int LeftMenuHomepage = TutorialManager.Header_Picto;
		public const int LeftMenuPersonalInformations = TutorialManager.PersonalInformations_Nav;
		/// <summary>
		/// The numbered names are the admin variants: LeftMenuPersonalInformations2 is
		/// PersonalInformations_Nav_Admin.
		/// </summary>
		public const int LeftMenuPersonalInformations2 = TutorialManager.PersonalInformations_Nav_Admin;
		public const int LeftMenuPreferencesCenter = TutorialManager.PreferencesCenter_Nav;
		public const int LeftMenuPreferencesCenter2 = TutorialManager.PreferencesCenter_Nav_Admin;
		public const int LeftMenuProfiles = TutorialManager.Profiles_Nav;
		public const int LeftMenuProfiles2 = TutorialManager.Profiles_Description_Admin;
		public const int LeftMenuUserList = TutorialManager.UserList_FilterHeader;
		public const int UserListUser = TutorialManager.UserList_CreateUserButton;
		public const int UserListShowOtherUser = TutorialManager.UserList_ListButton;
		public const int UserListUserModal = TutorialManager.UserList_CreateUserModal;
	}
}

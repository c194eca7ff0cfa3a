/*
 * Holds a profile picture id and a new flag. Its lookups go through ProfilePicture's static
 * helpers, so the reserved local-user id gets no fixed text here.
 */
namespace Zenletia.Model
{
	public class UserProfilePicture
	{
		public string profilePictureId;

		public bool newProfilePicture;

		public string GetName()
		{
			return ProfilePicture.GetPictureName(profilePictureId);
		}

		public string GetDesc()
		{
			return ProfilePicture.GetPictureDesc(profilePictureId);
		}

		public string GetSpriteName()
		{
			return ProfilePicture.GetPictureSpriteName(profilePictureId);
		}
	}
}

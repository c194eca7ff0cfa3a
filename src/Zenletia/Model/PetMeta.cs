/*
 * Holds pet meta data as plain fields, with skill and matchSkills kept as int codes rather than
 * PetSkill objects.
 */
namespace Zenletia.Model
{
	public class PetMeta
	{
		public int code;

		public PET_SPEECH_BUBBLE_TYPE petSpeechBubbleType;

		public PET_GRADE grade;

		public int order;

		public PET_TYPE type;

		public PET_ACQUSITION[] acqusitions;

		public long startDtm;

		public long endDtm;

		public int[] skill;

		public int[] matchSkills;
	}
}

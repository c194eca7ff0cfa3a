/*
 * Holds one pet with resolved skills. It carries the same grade, order, type, acquisitions, time
 * range and speech bubble type as PetMeta, but with PetSkill objects in place of int skill codes,
 * and adds num and petString.
 */
namespace Zenletia.Model
{
	public class Pet
	{
		public int num
		{
			get;
			set;
		}

		public PetSkill[] petSkills
		{
			get;
			set;
		}

		public PetSkill[] matchSkills
		{
			get;
			set;
		}

		public string petString
		{
			get;
			set;
		}

		public PET_GRADE grade
		{
			get;
			set;
		}

		public int order
		{
			get;
			set;
		}

		public PET_ACQUSITION[] acqusitions
		{
			get;
			set;
		}

		public PET_TYPE type
		{
			get;
			set;
		}

		public long startDtm
		{
			get;
			set;
		}

		public long endDtm
		{
			get;
			set;
		}

		public PET_SPEECH_BUBBLE_TYPE petSpeechBubbleType
		{
			get;
			set;
		}
	}
}

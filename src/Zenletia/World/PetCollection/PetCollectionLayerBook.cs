using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World.PetCollection
{
	/// <summary>
	/// One book on a page of the pet collection: the set's title, how many of its pets the player
	/// owns, and whether its reward is ready ("New") or taken ("Complete"). An empty slot (no set)
	/// is hidden. Tapping it tells the shelf (PetCollectionBooks).
	/// </summary>
	public class PetCollectionLayerBook : MonoBehaviour
	{
		private PetCollectionBooks books;
		private PetCollectionInfo petCollectionInfo;

		public void Init(PetCollectionBooks books)
		{
			this.books = books;
		}

		public void Refresh(PetCollectionInfo petCollectionInfo)
		{
			this.petCollectionInfo = petCollectionInfo;
			gameObject.SetActive(petCollectionInfo != null);
			if (petCollectionInfo == null)
				return;

			int total = 0;
			int owned = 0;
			Count(petCollectionInfo.pet1, petCollectionInfo.hasPet1, ref total, ref owned);
			Count(petCollectionInfo.pet2, petCollectionInfo.hasPet2, ref total, ref owned);
			Count(petCollectionInfo.pet3, petCollectionInfo.hasPet3, ref total, ref owned);
			Count(petCollectionInfo.pet4, petCollectionInfo.hasPet4, ref total, ref owned);

			transform.Find("Title").GetComponent<UILabel>().text = ScriptLocalization.Get(string.Format("Text.PetCollection.Book.Title.Id.{0}", petCollectionInfo.id));
			transform.Find("Count").GetComponent<UILabel>().text = string.Format("{0}/{1}", owned, total);
			transform.Find("New").gameObject.SetActive(petCollectionInfo.allPet && !petCollectionInfo.givedReward);
			transform.Find("Complete").gameObject.SetActive(petCollectionInfo.givedReward);
		}

		private static void Count(int pet, bool hasPet, ref int total, ref int owned)
		{
			if (pet <= 0)
				return;
			total++;
			if (hasPet)
				owned++;
		}

		void OnClick()
		{
			if (books != null && petCollectionInfo != null)
				books.OnClickBook(this, petCollectionInfo);
		}
	}
}

/*
 * Builds a fixed grid of book items and pages collection data through them. Awake loads the book
 * prefab and instantiates pageSize.x × pageSize.y copies, placed left to right and then downward.
 * RefreshBook maps a page number onto slices of the info list, and clicks from books reach the
 * action set by Init.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Zenletia.Model;

namespace Zenletia.World.PetCollection
{
	public class PetCollectionBooks : MonoBehaviour
	{

		[SerializeField]
		private Vector2 pageSize = Vector2.zero;

		[SerializeField]
		private Vector2 initPosition = Vector2.zero;

		[SerializeField]
		private Vector2 space = Vector3.zero;

		// Prefabs
		private PetCollectionLayerBook bookPrefab;

		private PetCollectionLayerBook[] books;

		// Action
		private Action<PetCollectionLayerBook, PetCollectionInfo> onClickAction;

		private int maxItemCountPerPage;

		public int CountBook
		{
			get
			{
				// Returns 0 until Awake has built the grid.
				return this.books != null ? this.books.Length : 0;
			}
		}

		private void Awake()
		{
			GameObject bookObject = AssetBundleManager.instance.LoadFrom<GameObject>("petcollection", "PetCollectionLayerBook", true);
			this.bookPrefab = bookObject.GetComponent<PetCollectionLayerBook>();

			this.CreatePrefabs();
		}

		public void Init(Action<PetCollectionLayerBook, PetCollectionInfo> clickAction)
		{
			this.onClickAction = clickAction;
		}

		public void ClickAction(PetCollectionLayerBook book, PetCollectionInfo petCollectionInfo)
		{
			if (null != this.onClickAction) {
				this.onClickAction(book, petCollectionInfo);
			}
		}

		public void RefreshBook(int index, List<PetCollectionInfo> petCollectionInfos)
		{
			// A negative page or a null list leaves every book unchanged.
			if (0 > index || null == petCollectionInfos) { return; }

			// For example, a 3×2 grid holds 6 books, so page 2 starts at list index 12. Slots past
			// the list's end are refreshed with null.
			int index2 = index * this.maxItemCountPerPage;

			for (int i = 0; i < this.books.Length; ++i) {
				PetCollectionLayerBook book = this.books[i];

				PetCollectionInfo petCollectionInfo = null;
				if ((index2 + i) < petCollectionInfos.Count) { petCollectionInfo = petCollectionInfos[index2 + i]; }

				book.Refresh(petCollectionInfo);
			}
		}

		public void OnClickBook(PetCollectionLayerBook book, PetCollectionInfo petCollectionInfo)
		{
			if (null != this.onClickAction) {
				this.onClickAction(book, petCollectionInfo);
			}
		}

		private void CreatePrefabs()
		{
			int pageSizeX = (int)this.pageSize.x;
			int pageSizeY = (int)this.pageSize.y;
			// Grid dimensions are truncated from the serialized floats; a 0 in either axis gives
			// an empty array.
			this.maxItemCountPerPage = pageSizeX * pageSizeY;
			this.books = new PetCollectionLayerBook[this.maxItemCountPerPage];

			Vector3 bookSize = new Vector3();
			BoxCollider boxCollider = this.bookPrefab.GetComponent<BoxCollider>();
			bookSize = boxCollider.size;

			Vector3 bookPosition = new Vector3();
			for (int y = 0; y < pageSizeY; ++y) {
				for (int x = 0; x < pageSizeX; ++x) {

					// インスタンスを作成する
					PetCollectionLayerBook bookObject = Instantiate(this.bookPrefab);
					bookObject.transform.SetParent(this.transform, false);
					bookObject.Init(this);

					// Step is the prefab's collider size plus spacing. For example, x=2 with width
					// 100 and space 10 gives initPosition.x + 220, and rows move downward in y.
					bookPosition.x = this.initPosition.x + ((bookSize.x * x) + (this.space.x * x));
					bookPosition.y = this.initPosition.y - ((bookSize.y * y) + (this.space.y * y));
					bookObject.transform.localPosition = bookPosition;

					// The row-major index is both the array slot and the object name, matching the
					// order RefreshBook fills.
					int index = (y * pageSizeX) + x;
					bookObject.name = index.ToString();
					this.books[index] = bookObject;

				}
			}
		}
	}
}

/*
 * Holds display data for one item: atlas, icon, title and frame names, per-language X offsets, a
 * limit and an open stage.
 */
namespace Zenletia.Model
{
	public class StageReadyItem
	{
		public string itemTypeKey;
		public string titleAtlasLocalizationKey;
		public string descIconAtlasName;
		public string descIconSpriteName;

		public int goodsType { get; set; }
		public string atlasName { get; set; }
		public string smallIcon { get; set; }
		public string largeIcon { get; set; }
		public string title { get; set; }
		public string frame { get; set; }
		/// <summary>
		/// Each language has its own X offset, but only Japanese has a spacing value.
		/// </summary>
		public int englishPositionX { get; set; }
		public int japanPositionX { get; set; }
		public int chinesePositionX { get; set; }
		public int japanSpacingX { get; set; }
		public int limit { get; set; }
		public int openStage { get; set; }
	}
}

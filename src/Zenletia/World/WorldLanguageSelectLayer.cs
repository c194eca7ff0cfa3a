/*
 * Lets the player choose English, Japanese or Chinese. Each choice is shown as a pair of
 * highlighted and dimmed objects, and only one of each pair is visible. Initialize remembers the
 * language saved in PlayerPrefs and highlights English. Each Select method records the pick and
 * calls its Active method to swap the pairs. Ok acts only when the pick differs from the saved
 * language: it saves and applies the pick if the I2 localization manager has it, then goes to the
 * Intro scene either way; otherwise the layer is just hidden.
 */
using UnityEngine;

namespace Zenletia.World
{
    public class WorldLanguageSelectLayer : Zenletia.Support.LayerManager
    {
		// member
		public GameObject japaneseActive;
		public GameObject japaneseDeActive;
		public GameObject englishActive;
		public GameObject englishDeActive;
		public GameObject chineseActive;
		public GameObject chineseDeActive;

		string initLanguageStr;
		/// <summary>
		/// Stays empty until a Select method runs, so Ok treats an untouched layer as no change.
		/// </summary>
		string modifyLanguageStr;

		// override method
		override protected Vector3 GetInitPosition()
		{
			return new Vector3(  0.0f, 290.0f, 0.0f );
		}

		public override void Initialize( object[] param )
		{
			base.Initialize( param );

			initLanguageStr = PlayerPrefs.GetString( "LANGUAGE" );
			modifyLanguageStr = string.Empty;

			// English is highlighted whatever language was saved, while modifyLanguageStr stays
			// empty.
			ActiveEnglish();

			Show();
		}

		// UI event
		private void SelectEnglish()
		{
			modifyLanguageStr = SystemLanguage.English.ToString();
			
			ActiveEnglish();
		}

		private void ActiveEnglish()
		{
			englishActive.SetActive( true );
			englishDeActive.SetActive( false );

			japaneseActive.SetActive( false );
			japaneseDeActive.SetActive( true );

			chineseActive.SetActive( false );
			chineseDeActive.SetActive( true );
		}

		private void SelectJapanese()
		{
			modifyLanguageStr = SystemLanguage.Japanese.ToString();
			
			ActiveJapanese();
		}
		
		private void ActiveJapanese()
		{
			japaneseActive.SetActive( true );
			japaneseDeActive.SetActive( false );
			
			englishActive.SetActive( false );
			englishDeActive.SetActive( true );

			chineseActive.SetActive( false );
			chineseDeActive.SetActive( true );
		}

		private void SelectChinese()
		{
			modifyLanguageStr = SystemLanguage.Chinese.ToString();
			
			ActiveChinese();
		}
		
		private void ActiveChinese()
		{
			japaneseActive.SetActive( false );
			japaneseDeActive.SetActive( true );
			
			englishActive.SetActive( false );
			englishDeActive.SetActive( true );
			
			chineseActive.SetActive( true );
			chineseDeActive.SetActive( false );
		}

		private void Ok()
		{
			// Example: with "English" saved, picking Japanese gives "Japanese", which differs, so
			// it is applied; picking English back gives "English", which matches and only hides
			// the layer.
			if( !string.IsNullOrEmpty( modifyLanguageStr ) && !modifyLanguageStr.Equals( initLanguageStr ) )
			{
				if( I2.Loc.LocalizationManager.HasLanguage( modifyLanguageStr ) )
				{
					PlayerPrefs.SetString( "LANGUAGE", modifyLanguageStr );
					PlayerPrefs.Save();
					
					I2.Loc.LocalizationManager.CurrentLanguage = modifyLanguageStr;
				}
				else
				{
					Debug.LogWarning( "invalid language selected: " + modifyLanguageStr );
				}

				// Start生成時にPlayerPrefのlanguageを参照するため
				// Startから起動を開始する
				SceneManager.instance.GoToScene( "Intro" );
			}
			else
			{
				SceneManager.instance.HideLayer();
			}
		}

		private void Close()
		{
			SceneManager.instance.HideLayer();
		}
	}
}

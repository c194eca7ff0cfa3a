using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;

namespace Zenletia.Support
{
	/// <summary>
	/// Server replies for the developer test modes, shipped as text assets under apitest/ at the
	/// path of the call that sends them (apitest/api/game/save for "/api/game/save"). They are
	/// applied as ApiRequest applies a real reply, so a test mode starts a game with no server.
	/// </summary>
	public static class ApiRequestTest
	{
		/// <summary>
		/// The reply of an API path, read as the server would send it.
		/// </summary>
		public static TextAsset GetApiTest(string path)
		{
			return Resources.Load<TextAsset>("apitest" + path);
		}

		/// <summary>
		/// The test user with its goods, pets and costume, as the login reply sets it.
		/// </summary>
		public static void SetTestUser()
		{
			Reply("/api/user/login2");
		}

		/// <summary>
		/// The pet catalogue, as the world reply brings it to a client whose pet hash differs.
		/// </summary>
		public static void SetPetData()
		{
			Reply("/api/world");
		}

		public static void SetStageMap()
		{
			MapData.instance.SetMapData(Reply("/api/stage").playMap);
		}

		public static void SetBattleStageMap()
		{
			MapData.instance.LoadMapDataForBattle(Reply("/api/match/game/start").matchStartResult.stagesInfo);
		}

		public static List<Product> GetInplayProducts()
		{
			return Reply("/api/game/start").inplayProducts;
		}

		public static List<Product> GetTimeExtendProducts()
		{
			return Reply("/api/game/start").timeExtendProducts;
		}

		/// <summary>
		/// Reads the reply of the path afresh (callers may change what it holds) and applies it.
		/// </summary>
		private static Result Reply(string path)
		{
			Result result = JsonAliasMapper.ToObject<ApiResponse>(GetApiTest(path).text).result;
			ApiRequest.Apply(result);
			return result;
		}
	}
}

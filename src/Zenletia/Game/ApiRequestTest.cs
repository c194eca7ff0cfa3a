using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.Game
{
    /// <summary>
    /// The test modes' canned server replies: each API path's reply is a text resource under
    /// "ApiTest" (e.g. "ApiTest/api/game/save"), read instead of calling the server.
    /// </summary>
    public static class ApiRequestTest
    {
        public static TextAsset GetApiTest(string api)
        {
            return Resources.Load<TextAsset>("ApiTest" + api);
        }

        static Result GetResult(string api)
        {
            return JsonAliasMapper.ToObject<ApiResponse>(GetApiTest(api).text).result;
        }

        public static void SetTestUser()
        {
            LocalInfo.instance.SetUser(GetResult("/api/user/login2").user);
        }

        public static void SetPetData()
        {
            Result result = GetResult("/api/user/login2");
            PetInspector.instance.Initialize(result.petMetas, result.petSkillMetas, result.petHash);
        }

        public static void SetStageMap()
        {
            MapData.instance.SetMapData(GetResult("/api/stage").playMap);
        }

        public static void SetBattleStageMap()
        {
            MapData.instance.LoadMapDataForBattle(GetResult("/api/match/game/start").matchStartResult.stagesInfo);
        }

        public static List<Product> GetInplayProducts()
        {
            return GetResult("/api/game/start").inplayProducts;
        }

        public static List<Product> GetTimeExtendProducts()
        {
            return GetResult("/api/game/start").timeExtendProducts;
        }
    }
}

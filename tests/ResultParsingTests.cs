using System;
using Xunit;
using Zenletia.Model;
using Zenletia.Support;

/// <summary>
/// A server reply read into Result through JsonAliasMapper, as ApiRequest reads every reply.
/// </summary>
public class ResultParsingTests
{
    [Fact]
    public void ShortKeysAreExpandedToTheFieldNames()
    {
        // Reply keys are short: tcn becomes totalCoin, tdm totalDiamond, gfr gameFriend, dnm
        // displayName.
        Result result = JsonAliasMapper.ToObject<Result>("{\"user\":{\"mid\":\"u0001\",\"tcn\":120,\"tdm\":7},\"gfr\":{\"mid\":\"u0002\",\"dnm\":\"Friend\"}}");

        Assert.Equal("u0001", result.user.mid);
        Assert.Equal(120, result.user.totalCoin);
        Assert.Equal(7, result.user.totalDiamond);
        Assert.Equal("Friend", result.gameFriend.displayName);
    }

    [Fact]
    public void EnumsArriveByNameInAnyCaseAndUnknownNamesGiveTheZeroValue()
    {
        // The name matches PREMIUM_SIX regardless of case; an unknown name gives the zero value
        // rather than an error.
        Result known = JsonAliasMapper.ToObject<Result>("{\"petPremiumSummonType\":\"premium_six\"}");
        Result unknown = JsonAliasMapper.ToObject<Result>("{\"petPremiumSummonType\":\"NO_SUCH_SUMMON\"}");

        Assert.Equal(PetSummonType.PREMIUM_SIX, known.petPremiumSummonType);
        Assert.Equal(default(PetSummonType), unknown.petPremiumSummonType);
    }

    [Fact]
    public void NumbersForDatesAreTicks()
    {
        long ticks = new DateTime(2026, 12, 14, 1, 2, 3).Ticks;
        // A number is read as ticks of 100 ns, so 10000000 is one second after the first instant
        // of year 1.
        Result result = JsonAliasMapper.ToObject<Result>("{\"spiritMeta\":[{\"id\":\"s1\",\"modifyDateTime\":" + ticks + ",\"limitedStartDateTime\":10000000}]}");

        Assert.Equal(new DateTime(2026, 12, 14, 1, 2, 3), result.spiritMeta[0].modifyDateTime);
        Assert.Equal(new DateTime(1, 1, 1, 0, 0, 1), result.spiritMeta[0].limitedStartDateTime);
    }

    [Fact]
    public void LongFieldsTakeSmallNumbers()
    {
        // 9000000000 is beyond the int range of 2147483647, so it must be read as a long; 5 must
        // land in a long field too.
        Result result = JsonAliasMapper.ToObject<Result>("{\"currentMillis\":5,\"lastNoticeTime\":9000000000}");

        Assert.Equal(5L, result.currentMillis);
        Assert.Equal(9000000000L, result.lastNoticeTime);
    }
}

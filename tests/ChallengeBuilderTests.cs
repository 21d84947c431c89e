// Tests of the MSNP11 challenge answer (src/MSNP11/ChallengeBuilder.cs).
using MSNP11;
using Xunit;

namespace RenriVex.Tests
{
    public class ChallengeBuilderTests
    {
        // Product key YMM8C_H7KCQ2S_KL and product id PROD0090YUAUV{2B. The expected answers were
        // worked out a second way (MD5 words and BigInteger arithmetic). The second challenge is
        // one whose answer used to lose a leading zero.
        [Theory]
        [InlineData("22210219642164014968", "85ecb0db8f32113df79ce0892b9a102c")]
        [InlineData("60120353987211494791", "c78335b032fec377afaf0c91c143cbac")]
        public void AnswersChallenge(string challenge, string expected)
        {
            Assert.Equal(expected, ChallengeBuilder.CreateChallengeResponse("YMM8C_H7KCQ2S_KL", "PROD0090YUAUV{2B", challenge));
        }
    }
}

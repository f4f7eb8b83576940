/*
 * Checks that Emotions.Clear empties all three lists together. One entry is put in each list
 * first, so a list that Clear skipped would fail the test.
 */
using Xunit;

namespace InTextMan.Tests
{
    public class EmotionsTests
    {
        [Fact]
        public void ClearEmptiesAllThreeLists()
        {
            Emotions emotions = new Emotions();
            emotions.emotion.Add(":)");
            emotions.emoticon.Add("smile.bmp");
            emotions.emotsymbol.Add("smile");

            emotions.Clear();

            Assert.Empty(emotions.emotion);
            Assert.Empty(emotions.emoticon);
            Assert.Empty(emotions.emotsymbol);
        }
    }
}

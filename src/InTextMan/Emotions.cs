namespace InTextMan
{
    using System.Collections;

    /// <summary>
    /// Emotions and their pictures.
    /// </summary>
    public class Emotions
    {
        /// <summary>
        /// Emotions, for example, :)
        /// </summary>
        public ArrayList emotion = new ArrayList();

        public ArrayList emoticon = new ArrayList();

        public ArrayList emotsymbol = new ArrayList();

        /// <summary>
        /// Clear all the emotions and emoticons.
        /// </summary>
        public void Clear()
        {
            // All three lists are cleared together so none keeps entries after the others are
            // emptied.
            this.emotion.Clear();
            this.emoticon.Clear();
            this.emotsymbol.Clear();
        }
    }
}

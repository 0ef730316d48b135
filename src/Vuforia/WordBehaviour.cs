namespace Vuforia
{
    /// <summary>
    /// The implementation of a word behaviour.  This behaviour encapsulates
    /// instances of the <c>Word</c> element that may be defined in <c>WordList</c>s.
    /// </summary>
    public class WordBehaviour : WordAbstractBehaviour
    {
    }
}

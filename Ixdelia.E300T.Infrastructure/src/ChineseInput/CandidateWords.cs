using System.Windows.Input;

namespace Ixdelia.E300T.Infrastructure.ChineseInput
{
    /// <summary>
    /// One candidate of the pinyin bar: clicking it runs ClickedCommand with KeyWord.
    /// </summary>
    public class CandidateWords
    {
        public string KeyWord { get; set; }

        public ICommand ClickedCommand { get; set; }
    }
}

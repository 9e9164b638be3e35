/*
 * Contract for switching the UI language, looking up strings by key, and hearing about language
 * changes.
 */
using Ixdelia.BendMaster.UI.Components;
using System;

namespace Ixdelia.BendMaster.UI.Interfaces
{
    public interface ITranslationManager
    {
        void UpdateLanguage(LangageType language);
        string GetTranslation(string key);
        event EventHandler CultureUpdateEvent;
        LangageType GetCurrentLanguage();
    }
}

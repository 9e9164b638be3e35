/*
 * Contract for switching UI language, looking up translated strings, and announcing language
 * changes to subscribers.
 */
using System;
using Ixdelia.E300T.UI.Components;

namespace Ixdelia.E300T.UI.Interfaces;

public interface ITranslationManager
{
    void UpdateLanguage(LangageType language);
    string GetTranslation(string key);
    event EventHandler CultureUpdateEvent;

    LangageType GetCurrentLanguage();
}

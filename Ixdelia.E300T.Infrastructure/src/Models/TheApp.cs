/*
 * Plain holder of application-wide state: language, theme, units, current step index, product
 * name, program path, per-axis point counts and a creation time. None of its properties raise
 * change notification.
 */
using Ixdelia.E300T.Infrastructure.Enums;
using Ixdelia.E300T.Infrastructure.Interfaces;
using Ixdelia.E300T.UI.Components;
using System;
using System.Reflection;

namespace Ixdelia.E300T.Infrastructure.Models
{
    public class TheApp : IEqual<TheApp>
    {
        /// <summary>
        /// Returns true for any argument, null included, so any two TheApp objects compare as equal
        /// through IEqual.
        /// </summary>
        public bool Equal(TheApp t)
        {
            return true;
        }
        public LangageType CurrentLanguage { get; set; }
        public ThemeType CurrentThemeColor { get; set; }


        public int CurrentStepIndex { get; set; }

        public bool IsDebug { get; set; }

        [Obfuscation(Exclude = true, ApplyToMembers = true)]
        public string Name{get; set;} = "TheAppManager";

        public LengthUnit CurrentLengthUnit { get; set; }
        public PressureUnit CurrentPressureUnit { get; set; }

        public string CurrentProductName { get; set; } = string.Empty;

        public string ProgramPath { get; set; } = string.Empty;

        public int NumberOfPointForXAxis { get; set; }
        public int NumberofPointForYAxis { get; set; }
        public int NumberofPointForRAxis { get; set; }
        public int NumberofPointForCAxis { get; set; }

        public DateTime DateTimeCreated { get; set; }


    }
}

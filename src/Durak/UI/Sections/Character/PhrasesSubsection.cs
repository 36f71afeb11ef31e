/*
 * Character-screen subsection for phrases: a SlotManager panel on top and an ExpanderManager below
 * that is handed that panel. The expander is rebuilt whenever PlayerState reports a change, and
 * the subscription is dropped in Remove.
 */
using System.Collections.Generic;
using Durak.Progress;
using LanteTra.UI;
using LanteTra.UI.Font;

namespace Durak.UI.Sections.Character
{
    public class PhrasesSubsection : Subsection
    {
        ExpanderManager exManager;
        public SlotManager topPanel;

        public PhrasesSubsection(Character_Section character_Section) : base(character_Section)
        {
            SetName("PhrasesSubsection");
            Hide();
            Atlas atlas = Atlas.Get("game");
            Font font = Font.Get("BlocExtCondC");
            topPanel = new SlotManager().AppendTo(this) as SlotManager;
            CreateExpandManager();
            PlayerState.onStateChanged += OnPlayerStateOnOnStateChanged;
        }

        public override string subsectionName
        {
            get { return "phrases"; }
        }

        void CreateExpandManager()
        {
            exManager = new ExpanderManager(topPanel).Style("top:0.3sh; width:100%; height:0.5sh; center:0px;").AppendTo(this) as ExpanderManager;
        }

        /// <summary>
        /// Replaces the expander instead of updating it, so the phrase list is rebuilt from the
        /// current player state.
        /// </summary>
        void OnPlayerStateOnOnStateChanged()
        {
            exManager.Remove();
            CreateExpandManager();
        }

        /// <summary>
        /// Unsubscribing first stops the static event from calling into a removed subsection.
        /// </summary>
        public override void Remove()
        {
            PlayerState.onStateChanged -= OnPlayerStateOnOnStateChanged;
            base.Remove();
        }
    }
}

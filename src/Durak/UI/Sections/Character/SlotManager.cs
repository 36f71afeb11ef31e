/*
 * Top panel of six phrase slots in two rows of three, used to put a chosen phrase into a slot. A
 * tap on a slot calls SlotAction. With no phrase held, it toggles that slot's selection and
 * reports it to the ExpanderManager; with a phrase held, it stores the phrase in the slot and
 * deactivates all slots. SetSelectedPhrase holds or releases a phrase and switches slot activation
 * to match. SetPhraseManeger must be called before slots are tapped, because selection calls the
 * manager without a null check.
 */
using Durak.Progress;
using LanteTra.UI;

namespace Durak.UI.Sections.Character
{
    public class SlotManager : Rect
    {
        private float buttonWidth;
        PhraseSlot[] slots;
        PhraseSlot curentSlot;
        ExpanderManager phrasesManager;
        ExpanderListElement phraseHolder;

        public SlotManager()
        {
            Init();
            CreateSlots();
        }

        void Init()
        {
            Style("color:#fff3;" +
                "top:0.143sh;" +
                "height:0.1665sh;" +
                "width:100%;").SetName("TopPanel");
            float sh = GUI.active.screenHeight;
            int border = (int)(sh * 0.0025f);
            int cWidth = (int)(sh * 0.007f);
            // Width of one column. For example, a 1600x1000 screen gives border 2 and cWidth 7, so
            // (1600 - 4 + 28) / 3 ≈ 541.3 pixels.
            buttonWidth = (GUI.active.screenWidth - border * 2 + cWidth * 4) / 3f;
            pixelSizeCorrect = new StyleRect(border, 0, border, 0, SUnit.pixel);
        }
        void CreateSlots()
        {
            slots = new PhraseSlot[6];

            for (int i = 0; i < 6; i++)
            {
                // The index i fixes a slot's place and is also its key into activePhrases. Slots
                // 0-2 are pinned by their bottom edge and slots 3-5 by their top edge, and i % 3
                // picks left, centre or right.
                PhraseSlot slot = new PhraseSlot(i, SlotAction).AppendTo(this) as PhraseSlot;
                slots[i] = slot;
                if (i < 3)
                {
                    slot.bottom = new Unit(0, SUnit.pixel);
                }
                else
                {
                    slot.top = new Unit(0, SUnit.pixel);
                }
                int indexIn3 = i % 3;
                if (indexIn3 == 0)
                {
                    slot.left = new Unit(0, SUnit.pixel);
                }
                else if (indexIn3 == 1)
                {
                    slot.center = new Unit(0, SUnit.pixel);
                }
                else
                {
                    slot.right = new Unit(0, SUnit.pixel);
                }
                slot.width = new Unit(buttonWidth);
            }
        }

        void SlotAction(PhraseSlot slot)
        {
            // A non-null phraseHolder means a phrase was picked first, so the tap places that
            // phrase instead of selecting the slot.
            if (phraseHolder == null)
            {
                SlotSelect(slot);
            }
            else
            {
                SetPhraseToSlot(slot, phraseHolder);
                DeactivateSlots();
                phrasesManager.ClearSelection();
            }
        }

        void SlotSelect(PhraseSlot slot)
        {
            // The old slot is deselected first, even when it is the slot that was tapped; combined
            // with the check below, a second tap on the selected slot clears the selection.
            if (curentSlot != null)
            {
                curentSlot.Deselect();
            }
            if (slot == curentSlot)
            {
                curentSlot = null;
                phrasesManager.SetSelectedSlot(null);
            }
            else
            {
                curentSlot = slot;
                curentSlot.Select();
                phrasesManager.SetSelectedSlot(curentSlot);
            }
        }

        /// <summary>
        /// Does nothing when no slot is selected.
        /// </summary>
        public void DeselectSlot()
        {
            if (curentSlot == null)
            {
                return;
            }
            curentSlot.Deselect();
            curentSlot = null;
            phrasesManager.SetSelectedSlot(null);
        }

        public void SetPhraseManeger(ExpanderManager manager)
        {
            phrasesManager = manager;
        }

        /// <summary>
        /// Passing null releases the held phrase and deactivates all slots.
        /// </summary>
        internal void SetSelectedPhrase(ExpanderListElement phraseHolder)
        {
            this.phraseHolder = phraseHolder;

            if (this.phraseHolder != null)
            {
                ActivateSlots();
            }
            else
            {
                DeactivateSlots();
            }
        }

        private void ActivateSlots()
        {
            foreach (PhraseSlot slot in slots)
            {
                slot.Activate();
            }
        }

        void DeactivateSlots()
        {
            foreach (PhraseSlot slot in slots)
            {
                slot.Deactivate();
            }
        }

        internal void SetPhraseToSlot(PhraseSlot selectedPhraseSlot, ExpanderListElement phraseHolder)
        {
            // The slot index keys both the in-memory array and the PlayerPrefs entry; for example,
            // slot 4 writes its phrase's rawID under "activePhrases4".
            PlayerState.activePhrases[selectedPhraseSlot.index] = phraseHolder.rawID;
            UnityEngine.PlayerPrefs.SetString("activePhrases" + selectedPhraseSlot.index, phraseHolder.rawID.ToString());
            selectedPhraseSlot.SetPhraseID(phraseHolder.rawID);
        }
    }
}

/*
 * Shows a rhythm-mode notice with an image and a text, both loaded from the notice data table.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Biped
{
    public class RhythmModeNoteNode : GameUIBaseNode
    {
        public override GameMenuType menuType { get { return GameMenuType.Game_Menu_Gaming_Rhythm_Note; } }


        public Image noteImage;
        public Text noteText;

        /// <summary>
        /// One-based note number; the table row is offset from it.
        /// </summary>
        int curNote = 1;

        public override void InitShowMenu()
        {
            base.InitShowMenu();
            curNote = 1;
            refreshNote();
        }

        /// <summary>
        /// Always returns false, so this node claims no input.
        /// </summary>
        protected override bool FireInputEvent()
        {
            return false;
        }

        void refreshNote()
        {
            NoticeDataTableReader reader = ExcelDataManager.GetInstance().GetNoticeDataTableReader();
            if (reader != null)
            {
                // With curNote 1, this reads training notice row 6.
                NoticeDataTableItem item = reader.GetTrainingNoticeData(curNote - 1 + 6);
                if (item != null)
                {
                    // The sprite path is the location string joined directly to the image name; if
                    // the sprite is missing, the current image stays but the text still updates.
                    Sprite sprite = Resources.Load<Sprite>(item.NoticeLocation + item.NoticeImage);
                    if (sprite != null)
                    {
                        noteImage.sprite = sprite;
                    }

                    noteText.text = item.NoticeDecs;
                }
            }
        }

        void FinishNote()
        {
            // Returns the menu to the gaming state with the idle node state.
            GameMenuManager.GetInstance().ChangeMenuState(GameMenuStateType.Game_MenuState_Gaming, MenuUINodeState.Game_NodeState_Gaming_Idle);
        }
    }
}

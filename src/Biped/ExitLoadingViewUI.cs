/*
 * Drives the exit loading bar from elapsed time and the reported load progress. Progress arrives
 * through the ELevelLoadProcess event, which is registered in InitMenu and removed in DisposeMenu.
 * Update combines that progress with a timer that starts only once loading and unloading have both
 * finished.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Biped
{
    public class ExitLoadingViewUI : GameUIBaseNode
    {
        float minLoadingTime = 5;
        public Scrollbar txLoadProcess;
        private float fTime;
        private float process;

        #region override

        public override GameMenuType menuType { get { return GameMenuType.Game_Menu_ExitLoading; } }

        public override void InitMenu()
        {
            base.InitMenu();
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELevelLoadProcess, OnSenceProcess, false);
        }
        public override void DisposeMenu()
        {
            base.DisposeMenu();
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELevelLoadProcess, OnSenceProcess);
        }

        /// <summary>
        /// Casts the event payload and keeps only its progress value.
        /// </summary>
        private void OnSenceProcess(object ev)
        {
            var d = ev as EventLoadProcess;
            // Kept in the 0-1 range so it compares directly with the timer fraction.
            process = d.process;
        }

        private void Update()
        {
            // The timer is held at 0 while a load or unload runs.
            if (Game.isLoading)
            {
                fTime = 0f;
                return;
            }
            if (Game.isUnLoading)
            {
                fTime = 0f;
                return;
            }

            fTime += Time.deltaTime;

            // The first 2.5 seconds follow time only: size = fTime / 5. After that, the bar
            // follows time while progress is ahead of it or still 0; otherwise it takes the larger
            // of its current size and the progress, so it never moves back. At 3 s, progress 0.8
            // gives 0.6, while progress 0.4 keeps the current size.
            if (fTime < minLoadingTime / 2)
            {
                txLoadProcess.size = Mathf.Lerp(0, 1, fTime / minLoadingTime);
                return;
            }

            if (process > fTime / minLoadingTime)
            {
                txLoadProcess.size = Mathf.Lerp(0, 1, fTime / minLoadingTime);
                return;
            }

            if (process == 0)
            {
                txLoadProcess.size = Mathf.Lerp(0, 1, fTime / minLoadingTime);
                return;
            }
            txLoadProcess.size = Mathf.Max(txLoadProcess.size, process);
        }

        #endregion
    }
}

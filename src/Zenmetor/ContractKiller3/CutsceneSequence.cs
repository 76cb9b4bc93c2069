/*
 * Runs a cutscene as one ActionSequence on a given GameObject; the constructor adds a fade
 * controller and a camera controller to it and initialises both. StartSequence appends a final
 * call that runs the finish callback and removes both components. Terminate stops the sequence
 * early and runs the callback if it hasn't run yet, but leaves the components in place.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class CutsceneSequence
    {
        private GameAction cutsceneSequence;
        private System.Action _onFinish;
        public CutsceneSequence(GameObject mainObject)
        {
            fadeToBlack = mainObject.AddComponent<FadeToBlackController>();
            cameraController = mainObject.AddComponent<CutsceneCameraController>();
            fadeToBlack.Init();
            cameraController.Init();
        }


        public FadeToBlackController fadeToBlack { get; private set; }
        public CutsceneCameraController cameraController { get; private set; }

        public void StartSequence(GameAction[] commands, System.Action onFinish)
        {
            _onFinish = onFinish;
            // The caller's array is copied, so appending the final action leaves it unchanged.
            List<GameAction> copyActions = new List<GameAction>(commands);
            copyActions.Add(new ActionCall(() => 
            {
                // Clearing _onFinish after the call means it runs at most once, whether the
                // sequence ends normally or through Terminate.
                if (_onFinish != null)
                {
                    _onFinish();
                    _onFinish = null;
                }
                DestroyCutscene();
            }));
            cutsceneSequence = new ActionSequence(copyActions);
            cutsceneSequence.Start();
        }

        public void Terminate()
        {
            if(cutsceneSequence != null) cutsceneSequence.Terminate();
            if (_onFinish != null)
            {
                _onFinish();
                _onFinish = null;
            }
        }

        void DestroyCutscene()
        {
            if(cutsceneSequence != null)
            {
                cutsceneSequence.Terminate();
                cutsceneSequence = null;
            }
            if(fadeToBlack != null)
            {
                MonoBehaviour.Destroy(fadeToBlack);
                fadeToBlack = null;
            }
            if(cameraController != null)
            {
                MonoBehaviour.Destroy(cameraController);
                cameraController = null;
            }
        }

    }
}

/*
 * Behavior Designer tasks that drive three kinds of speech bubble: a hint bubble and an overlay
 * bubble, both reached through DialogSystem.Instance, and a per-object bubble found on a shared
 * transform. Each Speak task starts text in OnStart and stays Running until the bubble reports its
 * display finished. Each ShutUp task asks the handler to hide in OnStart and succeeds once the
 * bubble's state reaches HIDE. The object tasks and the overlay Speak task return Failure when
 * they have no handler.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using Action = BehaviorDesigner.Runtime.Tasks.Action;

namespace Biped
{
    [TaskCategory("Biped Action/Dialog")]
    public class BTHintBubbleDialogShutUpAction : Action
    {
        [NonSerialized]
        private HintBubbleDialogHandler _handler;

        public HintBubbleDialogHandler handler
        {
            get
            {
                // Resolved on first use instead of in OnAwake, then cached for later calls.
                if (_handler == null)
                {
                    _handler = DialogSystem.Instance.hintDialogHandler;
                }

                return _handler;
            }
        }

        public override void OnAwake()
        {
            base.OnAwake();
        }

        public override void OnStart()
        {
            base.OnStart();

            handler.Hide();
        }

        public override TaskStatus OnUpdate()
        {
            // Polled each tick, so success waits for the bubble to reach HIDE, not just for Hide
            // to be called.
            if (handler.dialog.state == BubbleDialogState.HIDE)
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Running;
        }

        public override void OnEnd()
        {
            base.OnEnd();
        }
    }

    [TaskCategory("Biped Action/Dialog")]
    public class BTHintBubbleDialogSpeakAction : Action
    {
        [NonSerialized]
        private HintBubbleDialogHandler _handler;

        public SharedString contentValue;
        public float charDisplayInterval = 0.02f;
        public bool shakeTag = false;

        public HintBubbleDialogHandler handler
        {
            get
            {
                if (_handler == null)
                {
                    _handler = DialogSystem.Instance.hintDialogHandler;
                }

                return _handler;
            }
        }

        public override void OnAwake()
        {
            base.OnAwake();
        }

        public override void OnStart()
        {
            base.OnStart();

            // With no shared variable nothing new is shown, but OnUpdate still waits on
            // IsDisplayFinished for whatever the bubble was already doing.
            if (contentValue == null)
                return;

            handler.DisplayText(contentValue.Value, charDisplayInterval, shakeTag);
        }

        public override TaskStatus OnUpdate()
        {
            if (handler.dialog.IsDisplayFinished())
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Running;
        }

        public override void OnEnd()
        {
            base.OnEnd();
        }
    }

    [TaskCategory("Biped Action/Dialog")]
    public class BTObjectBubbleDialogShutUpAction : Action
    {
        public SharedTransform handlerTrans;

        [NonSerialized]
        public ObjectBubbleDialogHandler handler;

        public override void OnAwake()
        {
            base.OnAwake();

            // Resolved once when the task awakens; changing handlerTrans afterwards does not
            // change the handler.
            handler = handlerTrans.Value.GetComponent<ObjectBubbleDialogHandler>();
        }

        public override void OnStart()
        {
            base.OnStart();

            if (!handler)
                return;

            handler.Hide();
        }

        public override TaskStatus OnUpdate()
        {
            if (handler)
            {
                // A handler without a dialog counts as already hidden.
                if (!handler.dialog || handler.dialog.state == BubbleDialogState.HIDE)
                {
                    return TaskStatus.Success;
                }

                return TaskStatus.Running;
            }

            return TaskStatus.Failure;
        }

        public override void OnEnd()
        {
            base.OnEnd();
        }
    }

    [TaskCategory("Biped Action/Dialog")]
    public class BTObjectBubbleDialogSpeakAction : Action
    {
        public SharedTransform handlerTrans;
        public SharedString contentValue;
        public float charDisplayInterval = 0.02f;
        public bool smallTag = false;
        public bool shakeTag = false;

        CreatureVoice voice;

        [NonSerialized]
        public ObjectBubbleDialogHandler handler;

        public override void OnAwake()
        {
            base.OnAwake();

            handler = handlerTrans.Value.GetComponent<ObjectBubbleDialogHandler>();

            if (handler != null)
            {
                // The voice comes from the nearest CreatureVoice on or above the handler and stays
                // null if there is none.
                voice = handler.GetComponentInParent<CreatureVoice>();
            }
        }

        public override void OnStart()
        {
            base.OnStart();

            if (!handler)
                return;

            if (contentValue == null)
                return;

            // The same content key is looked up twice: once for the localized text and once for
            // the localized voice line.
            handler.DisplayText(smallTag, SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString(contentValue.Value), voice, SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedVoice(contentValue.Value), charDisplayInterval, shakeTag);
        }

        public override TaskStatus OnUpdate()
        {
            if (handler)
            {
                // Unlike shut-up, a missing dialog keeps this task Running instead of succeeding.
                if (handler.dialog && handler.dialog.IsDisplayFinished())
                {
                    return TaskStatus.Success;
                }

                return TaskStatus.Running;
            }

            return TaskStatus.Failure;
        }

        public override void OnEnd()
        {
            base.OnEnd();
        }
    }

    [TaskCategory("Biped Action/Dialog")]
    public class BTOverlayBubbleDialogShutUpAction : Action
    {
        [NonSerialized]
        private OverlayBubbleDialogHandler _handler;

        public OverlayBubbleDialogHandler handler
        {
            get
            {
                if (_handler == null)
                {
                    _handler = DialogSystem.Instance.overlayDialogHandler;
                }

                return _handler;
            }
        }

        public override void OnAwake()
        {
            base.OnAwake();
        }

        public override void OnStart()
        {
            base.OnStart();

            handler.Hide();
        }

        public override TaskStatus OnUpdate()
        {
            if (handler.dialog.state == BubbleDialogState.HIDE)
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Running;
        }

        public override void OnEnd()
        {
            base.OnEnd();
        }
    }

    [TaskCategory("Biped Action/Dialog")]
    public class BTOverlayBubbleDialogSpeakAction : Action
    {
        public OverlayBubbleDialogAlignment alignment = OverlayBubbleDialogAlignment.RIGHT;
        public SharedTransform handlerTrans;
        public SharedString contentValue;
        public float charDisplayInterval = 0.02f;
        public bool shakeTag = false;
        public bool autoFinishTag = true;

        CreatureVoice voice;

        [NonSerialized]
        private OverlayBubbleDialogHandler _handler;

        public OverlayBubbleDialogHandler handler
        {
            get
            {
                if (_handler == null)
                {
                    _handler = DialogSystem.Instance.overlayDialogHandler;
                }

                return _handler;
            }
        }

        public override void OnAwake()
        {
            base.OnAwake();

            // handlerTrans only supplies the voice here; the overlay handler itself comes from
            // DialogSystem.
            if (handlerTrans != null)
            {
                if (handlerTrans.Value != null)
                {
                    voice = handlerTrans.Value.GetComponentInParent<CreatureVoice>();
                }
            }
        }

        public override void OnStart()
        {
            base.OnStart();

            if (!handler)
                return;

            if (contentValue == null)
                return;

            // Unlike the object task, the content value is passed without localization, in both of
            // its text positions, and autoFinishTag is forwarded to the handler.
            handler.DisplayText(alignment, contentValue.Value, voice, contentValue.Value, charDisplayInterval, shakeTag, autoFinishTag);
        }

        public override TaskStatus OnUpdate()
        {
            if (handler)
            {
                if (handler.dialog.IsDisplayFinished())
                {
                    return TaskStatus.Success;
                }

                return TaskStatus.Running;
            }

            return TaskStatus.Failure;
        }

        public override void OnEnd()
        {
            base.OnEnd();
        }
    }
}

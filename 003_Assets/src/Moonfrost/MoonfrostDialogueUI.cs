/*
 * Extends the dialogue system's standard UI to show one actor portrait per line and to play
 * dialogue sounds. ShowSubtitle and ShowResponses pick the non-player actor's portrait for the
 * current pose and place it in the center or left slot, tinting it when the player side speaks.
 * Subtitles can also play a pose-specific SFX. The typewriter hooks keep at most one looping
 * typewriter sound, tracked by the handle in _currentSFX, starting it when typing begins and
 * stopping it when typing ends.
 */
using Moonfrost.AudioSystem;
using Moonfrost.Services;
using PixelCrushers.DialogueSystem;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Moonfrost
{
    public class MoonfrostDialogueUI : StandardDialogueUI
    {
        [SerializeField]
        private Image _leftPortrait, _rightPortrait, _centerPortrait;
        [SerializeField]
        private Color _listenerTint;
        /// <summary>
        /// Holds the handle returned by StartContinuousSFX; -1 means no typewriter loop is running.
        /// </summary>
        private int _currentSFX = -1;

        public static bool EnableLogging = false;

        /// <summary>
        /// Looked up from the active service locator on first use and cached afterwards.
        /// </summary>
        private AudioManager _audioManager
        {
            get
            {
                if (_audioManagerCache == null)
                    _audioManagerCache = ServiceLocator.Active.Get<AudioManager>();
                return _audioManagerCache;
            }
        }
        private AudioManager _audioManagerCache;

        public override void Awake()
        {
            base.Awake();
            // Every subtitle's default duration becomes the configured minimum subtitle seconds,
            // whatever the length of its text.
            ConversationView.overrideGetDefaultSubtitleDuration = (text) => { return DialogueManager.DisplaySettings.subtitleSettings.minSubtitleSeconds; };
        }

        public override void ShowSubtitle(Subtitle subtitle)
        {
            base.ShowSubtitle(subtitle);
            var speakerActor = DialogueManager.masterDatabase.GetActor(subtitle.speakerInfo.id);
            var listener = DialogueManager.masterDatabase.GetActor(subtitle.listenerInfo.id);

            // Both portraits are looked up with the NPC pose of the current entry, even though
            // only one is shown.
            Sprite portraitSprite = speakerActor.GetPortraitSprite(subtitle.dialogueEntry.NPCpose);
            Sprite listenerPortraitSprite = listener.GetPortraitSprite(subtitle.dialogueEntry.NPCpose);

            if (subtitle.dialogueEntry.portraitInMiddle)
            {
                _leftPortrait.gameObject.SetActive(false);
                _rightPortrait.gameObject.SetActive(false);
                _centerPortrait.gameObject.SetActive(true);
                // The NPC side's portrait is shown: the speaker's when the speaker is an NPC,
                // otherwise the listener's.
                _centerPortrait.sprite = subtitle.speakerInfo.isNPC ? portraitSprite : listenerPortraitSprite;
            }
            else
            {
                _leftPortrait.gameObject.SetActive(true);
                _rightPortrait.gameObject.SetActive(false);
                _centerPortrait.gameObject.SetActive(false);
                _leftPortrait.sprite = subtitle.speakerInfo.isNPC ? portraitSprite : listenerPortraitSprite;
                // When the player speaks, the NPC portrait on the left is drawn with
                // _listenerTint; otherwise it is drawn untinted. The right slot is always hidden.
                _leftPortrait.color = (subtitle.speakerInfo.isPlayer) ? _listenerTint : Color.white;
            }

            /// General dialogue SFX functions.  When playpose is on, this checks the NPC pose
            if (subtitle.dialogueEntry.playPoseSFX)
            {
                // The sound comes from the NPC side's actor, chosen the same way as the portrait,
                // using that actor's config for the entry's pose.
                var portrait = subtitle.speakerInfo.isNPC ? speakerActor : listener;
                var pose = portrait.GetSFXConfig(subtitle.dialogueEntry.NPCpose);

                ServiceLocator.Active.Get<AudioManager>().PlaySFX(pose);
            }
            if (EnableLogging)
            {
                var portrait = subtitle.speakerInfo.isNPC ? speakerActor : listener;
                var pose = portrait.GetSFXConfig(subtitle.dialogueEntry.NPCpose);
                Debug.Log($"Dialogue: Pose: {subtitle.dialogueEntry.NPCpose}; PlaySFX: {subtitle.dialogueEntry.playPoseSFX}; SFX: {pose}; Text: {subtitle.dialogueEntry.currentDialogueText}");
            }
        }

        public override void ShowResponses(Subtitle subtitle, Response[] responses, float timeout)
        {
            base.ShowResponses(subtitle, responses, timeout);
            // With no responses the base UI is still shown but the portraits keep their current
            // state.
            if (responses.Count() <= 0)
                return;
            // Only the first response decides the portrait; its destination entry gives the actor
            // and conversant, while the pose still comes from the current subtitle's entry.
            var response = responses[0];
            var portrait = DialogueManager.MasterDatabase.GetActor(response.destinationEntry.ActorID);
            var listener = DialogueManager.MasterDatabase.GetActor(response.destinationEntry.ConversantID);

            Sprite portraitSprite = portrait.GetPortraitSprite(subtitle.dialogueEntry.NPCpose);
            Sprite listenerPortraitSprite = listener.GetPortraitSprite(subtitle.dialogueEntry.NPCpose);

            if (response.destinationEntry.portraitInMiddle)
            {
                _leftPortrait.gameObject.SetActive(false);
                _rightPortrait.gameObject.SetActive(false);
                _centerPortrait.gameObject.SetActive(true);
                // The center slot uses the actor's default pose portrait rather than the
                // pose-specific sprite looked up above.
                _centerPortrait.sprite = portrait.defaultPose.portrait;
            }
            else
            {
                _leftPortrait.gameObject.SetActive(true);
                _rightPortrait.gameObject.SetActive(false);
                _centerPortrait.gameObject.SetActive(false);
                _leftPortrait.sprite = (!portrait.IsPlayer) ? portraitSprite : listenerPortraitSprite;
                _leftPortrait.color = (!portrait.IsPlayer) ? Color.white : _listenerTint;
            }
        }

        /// <summary>
        /// Called when typewriter starts
        /// </summary>
        public void OnTypewriterStart()
        {
            var sfx = DialogueManager.DisplaySettings.subtitleSettings.typewriterSFX;
            // Stops any loop left over from an earlier line first, so only one typewriter sound
            // plays at a time.
            if (_currentSFX >= 0)
            {
                _audioManager.StopContinuousSFX(_currentSFX);
                _currentSFX = -1;
            }

            if (sfx != null)
            {
                _currentSFX = _audioManager.StartContinuousSFX(sfx);
            }
        }

        /// <summary>
        /// Called for every character during typewriter
        /// </summary>
        public void OnTypewriterCharacter()
        {
        }

        /// <summary>
        /// Called when typewriter ends
        /// </summary>
        public void OnTypewriterEnd()
        {
            // Stops the loop only when a typewriter SFX is configured.
            if (DialogueManager.DisplaySettings.subtitleSettings.typewriterSFX != null)
            {
                _audioManager.StopContinuousSFX(_currentSFX);
                _currentSFX = -1;
            }
        }
    }
}

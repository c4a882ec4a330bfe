/*
 * Shows a status effect on enemies of the first-person followed character while they carry a pulse
 * dagger tag. Living characters outside the followed squad are tracked from the character cache's
 * spawn, death and stop events, and the set is rebuilt on each follow change. Each tracked
 * character's PropertyChanged is watched, so the effect and the tagged or untagged event follow
 * PulseDaggerTagCount as it crosses zero.
 */
using Ixtarex.Aspects;
using Ixtarex.Engine;
using Ixtarex.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Game
{
    [Ixtarex.Engine.Component("Game Specific/Character/First Person/First Person Pulse Dagger Tagged Detector", false)]
    [Ixtarex.Engine.KeepInHeadlessMode(false)]
    public class FirstPersonPulseDaggerTaggedComponent : Ixtarex.Engine.Component, IFastAccess
    {
        [PoolableGameObjectTemplate(8, false, false, false), FileName("All", "*.*")]
        public string ThirdPersonTagVfx { get; set; }
        /// <summary>
        /// Squad reference for the enemy test; it stays null until a follow-change event brings a
        /// character, and while it is null no character is tracked.
        /// </summary>
        private CharacterComponent characterFollowed;
        /// <summary>
        /// Enemies currently tracked; a key here means its PropertyChanged is subscribed, and the
        /// entry's handle is valid only while the effect is shown.
        /// </summary>
        private readonly Dictionary<CharacterComponent, TaggableEntry> taggableCharacters = new Dictionary<CharacterComponent, TaggableEntry>();
        private CharacterCacheComponent characterCache;
        public event Action<CharacterComponent> CharacterTaggedEvent;
        public event Action<CharacterComponent> CharacterUntaggedEvent;

        public override void OnStart()
        {
            base.OnStart();

            GetComponent<FirstPersonManagerComponent>().FirstPersonCharacterChangedEvent += OnCameraFollowChanged;

            characterCache = World.GetCharacterCache();
            characterCache.CharacterSpawnedEvent += OnCharacterSpawnedEvent;
            characterCache.CharacterDeathEvent += OnCharacterDeathEvent;
            characterCache.CharacterStoppedEvent += OnCharacterStoppedEvent;

            // Fills the set only if a character is already followed; otherwise the first
            // follow-change event with a character does it.
            if (characterFollowed != null)
            {
                foreach (var character in characterCache.Characters.Where(x => IsValidCharacter(x.Character)))
                {
                    AddTaggleCharacter(character.Character);
                }
            }
        }

        public override void OnStop()
        {
            base.OnStop();

            GetComponent<FirstPersonManagerComponent>().FirstPersonCharacterChangedEvent -= OnCameraFollowChanged;

            characterCache.CharacterSpawnedEvent -= OnCharacterSpawnedEvent;
            characterCache.CharacterDeathEvent -= OnCharacterDeathEvent;
            characterCache.CharacterStoppedEvent -= OnCharacterStoppedEvent;

            // Iterates a snapshot because RemoveTaggableCharacter deletes from the dictionary,
            // which would break a live enumeration; removal also raises CharacterUntaggedEvent for
            // each character still tagged.
            foreach (var character in taggableCharacters.ToArray())
            {
                RemoveTaggableCharacter(character.Key);
            }
        }

        private void OnCharacterStoppedEvent(object sender, CharacterUnspawnedEventArgs e)
        {
            RemoveTaggableCharacter(e.Character);
        }

        private void OnCharacterDeathEvent(object sender, CharacterDeathEventArgs e)
        {
            RemoveTaggableCharacter(e.Character);
        }

        private void OnCharacterSpawnedEvent(object sender, CharacterSpawnedEventArgs e)
        {
            if (IsValidCharacter(e.Character))
            {
                AddTaggleCharacter(e.Character);
            }
        }

        /// <summary>
        /// A character qualifies when someone is followed, it is alive, it is outside the followed
        /// squad and it is not already tracked; that last check keeps Dictionary.Add in
        /// AddTaggleCharacter from throwing on a duplicate.
        /// </summary>
        private bool IsValidCharacter(CharacterComponent x)
        {
            return characterFollowed != null && !x.IsDead && !x.SquadMember.SameSquad(characterFollowed.SquadMember) && !taggableCharacters.ContainsKey(x);
        }

        /// <summary>
        /// Untracks everyone first so old effects and subscriptions are released, then rebuilds the
        /// set from the cache using the new character's squad.
        /// </summary>
        private void OnCameraFollowChanged(object sender, CameraFollowChangedEventArgs e)
        {
            if (characterFollowed != null)
            {
                foreach (var character in taggableCharacters.ToArray())
                {
                    RemoveTaggableCharacter(character.Key);
                }

                taggableCharacters.Clear();
            }

            if (e.CharacterFollowed != null)
            {
                characterFollowed = e.CharacterFollowed;

                foreach (var character in characterCache.Characters.Where(x => IsValidCharacter(x.Character)))
                {
                    AddTaggleCharacter(character.Character);
                }
            }
        }

        /// <summary>
        /// The entry must be stored before UpdateTag runs, since UpdateTag looks it up; UpdateTag
        /// then shows the effect at once if the character already carries a tag.
        /// </summary>
        private void AddTaggleCharacter(CharacterComponent character)
        {
            taggableCharacters.Add(character, new TaggableEntry());
            character.PropertyChanged += OnPropertyChanged;
            UpdateTag(character);
        }

        private void RemoveTaggableCharacter(CharacterComponent character)
        {
            if (taggableCharacters.TryGetValue(character, out TaggableEntry tag))
            {
                character.PropertyChanged -= OnPropertyChanged;
                RemoveTag(tag, character);
                taggableCharacters.Remove(character);
            }
        }

        private void AddTag(TaggableEntry entry, CharacterComponent character)
        {
            entry.EffectHandle = character.GetComponent<CharacterEffectManagerComponent>().AddCharacterStatusEffect(ThirdPersonTagVfx, false);

            CharacterTaggedEvent?.Invoke(character);
        }

        /// <summary>
        /// Acts only on a valid handle, so CharacterUntaggedEvent fires only for characters that
        /// were tagged; resetting the handle lets a later UpdateTag tag again.
        /// </summary>
        private void RemoveTag(TaggableEntry entry, CharacterComponent character)
        {
            if (entry.EffectHandle.Valid)
            {
                character.GetComponent<CharacterEffectManagerComponent>()?.RemoveCharacterStatusEffect(entry.EffectHandle, false);
                entry.EffectHandle = CharacterEffectHandle.InvalidHandle;

                CharacterUntaggedEvent?.Invoke(character);
            }
        }

        /// <summary>
        /// Reacts only to the count crossing zero: going from 0 to 2 adds the effect, 2 to 3 finds
        /// the handle valid and changes nothing, and 3 to 0 removes it.
        /// </summary>
        private void UpdateTag(CharacterComponent character)
        {
            var hasEntry = taggableCharacters.TryGetValue(character, out TaggableEntry entry);

            //Add Effect if valid and not added
            if (character.PulseDaggerTagCount > 0 && !entry.EffectHandle.Valid)
            {
                AddTag(entry, character);
            }

            //Remove Effect if ivalid and added
            if (entry.EffectHandle.Valid && character.PulseDaggerTagCount == 0)
            {
                RemoveTag(entry, character);
            }
        }

        private void OnPropertyChanged(object sender, string propertyName)
        {
            if (propertyName == nameof(CharacterComponent.PulseDaggerTagCount)) UpdateTag(sender as CharacterComponent);
        }

        /// <summary>
        /// A class rather than a struct, so the handle written by AddTag and RemoveTag lands in the
        /// instance held by the dictionary.
        /// </summary>
        private class TaggableEntry
        {
            public CharacterEffectHandle EffectHandle;

            public TaggableEntry()
            {
                EffectHandle = CharacterEffectHandle.InvalidHandle;
            }

            public TaggableEntry(CharacterEffectHandle effectHandle)
            {
                EffectHandle = effectHandle;
            }
        }
    }
}

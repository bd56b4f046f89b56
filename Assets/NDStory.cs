using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;


/// <summary>
/// Holds the data of the episode to be played.
/// </summary>
public class NDStory
{
    /// <summary>
    /// Creates a new story from the given configurations.
    /// </summary>
    public NDStory(JObject json)
    {
        JToken token;

        if (json.TryGetValue("episode", out token))
            this.Episode = token.Value<String>();

        if (json.TryGetValue("act", out token))
            this.Act = token.Value<Int32>();

        // Only the first key found is read: if "ending" exists, "failedScene" is never checked.
        // The value decides IsEnding, not just whether the key is present.
        if (json.TryGetValue("ending", out token) || json.TryGetValue("failedScene", out token))
            this.IsEnding = token.Value<Boolean>();
        else
            this.IsEnding = false;

        // Sets the available characters for this episode.
        if (json.TryGetValue("npc", out token))
        {
            // Stays null when "npc" is absent. Dialogue accepts a null map and leaves its Doll
            // null.
            _characters = new Dictionary<String, Dictionary<String, NDStory.Character>>();
            foreach (KeyValuePair<String, JToken> group in token.Value<JObject>())
            {
                var characters = new Dictionary<String, NDStory.Character>();
                foreach (KeyValuePair<String, JToken> member in group.Value.Value<JObject>())
                    characters[member.Key] = new NDStory.Character(member.Value.Value<JObject>());
                
                _characters[group.Key] = characters;
            }
        }

        // Sets the dialogues for this episode.
        _dialogues = new Dictionary<String, List<Dialogue>>();

        if (json.TryGetValue("conversation", out token))
        {
            var dialogues = new List<Dialogue>();
            foreach (JToken dialogue in token.Value<JArray>())
                dialogues.Add(new Dialogue(dialogue.Value<JObject>(), _characters));
                
            // The main conversation is stored under "0". NDStoryManager opens with Dialogues["0"],
            // and its _state also starts at "0".
            _dialogues["0"] = dialogues;
        }

        // Each result branch is keyed by its option name, the same key used in Selection. These
        // are written after "0", so a result named "0" would replace the main conversation.
        if (json.TryGetValue("result", out token) && token.Type == JTokenType.Object)
        {
                foreach (KeyValuePair<String, JToken> option in token.Value<JObject>())
            {
                var dialogues = new List<Dialogue>();
                foreach (JToken dialogue in option.Value.Value<JArray>())
                    dialogues.Add(new Dialogue(dialogue.Value<JObject>(), _characters));
                // A duplicate option key keeps the last list.
                _dialogues[option.Key] = dialogues;
            }
        }

        // Sets the intimacy level to attain for each NPC (if there's any).
        if (json.TryGetValue("npc_intimacy", out token))
        {
            // Stays null when "npc_intimacy" is absent.
            _intimacy = new Dictionary<String, Int32>();
            foreach (var npc in token.Value<JObject>())
            {
                _intimacy[npc.Key] = npc.Value.Value<Int32>();
            }
        }

        // Sets the selectable dialogues (if there's any).
        if (json.TryGetValue("select", out token) && token.Type == JTokenType.Object)
        {
            // Stays null without a "select" object. NDStoryManager only opens the decision screen
            // when Selection is not null.
            _condition = new Dictionary<String, NDStory.Condition>();
            // Both "condition" and "answer_list" are expected inside "select".
            foreach (var option in token["condition"].Value<JObject>())
            {
                _condition[option.Key] = new NDStory.Condition(option.Value.Value<JObject>());
            }
            foreach (var option in token["answer_list"].Value<JObject>())
            {
                // Every answer_list key must already be a condition key, or the lookup throws
                // KeyNotFoundException. Conditions with no answer keep a null Text.
                _condition[option.Key].Text = option.Value.Value<JObject>()["text"].Value<String>();;
            }
        }
    }


    // The episode's identifying number.
    public String Episode { get; set; }

    // The episode's act number.
    public Int32 Act { get; set; }

    // Determines whether this episode is an ending.
    public Boolean IsEnding { get; set; }
    
    // All dialogues.
    private Dictionary<String, List<Dialogue>> _dialogues;
    public Dictionary<String, List<Dialogue>> Dialogues { get { return _dialogues; } }

    // All characters NPCs.
    private Dictionary<String, Dictionary<String, NDStory.Character>> _characters;
    public Dictionary<String, Dictionary<String, NDStory.Character>> Characters { get { return _characters; } }

    // All NPCs' intimacy.
    private Dictionary<String, Int32> _intimacy;
    public Dictionary<String, Int32> Intimacy { get { return _intimacy; } }

    // All selectables.
    private Dictionary<String, NDStory.Condition> _condition;
    public Dictionary<String, NDStory.Condition> Selection { get { return _condition; } }


    public void OnDestroy ()
    {
        // NOP.
    }


    /// <summary>
    /// Holds the data for a single character NPC.
    /// </summary>
    public class Character
    {
        /// <summary>
        /// Creates a new character from the given configurations.
        /// </summary>
        public Character(JObject json)
        {
			// "name", "prefab", "thumb" and "gender" are all required.
			this.Name = json["name"].Value<String>();
			// Resources.Load returns null when no asset exists at the path, leaving Prefab null.
			this.Prefab = Resources.Load<GameObject>("Doll/Prefabs/" + json["prefab"].Value<String>());
			// Only the URL is built here; the image is loaded later by the view.
			this.Thumb = dHttpPost.ASSET_CDN + json["thumb"].Value<String>();
			// Any value other than exactly "female" (case-sensitive) gives false.
			this.IsFemale = json["gender"].Value<String>() == "female" ? true : false;
        }

        // The character's name.
        public String Name { get; set; }

        // The character's prefab object.
        public GameObject Prefab { get; set; }

        // The character's profile picture.
        public String Thumb { get; set; }

        // Determines of this character is female.
        public Boolean IsFemale { get; set; }
    }


    /// <summary>
    /// Holds the data for a single dialogue.
    /// </summary>
    public class Dialogue
    {
        /// <summary>
        /// Creates a new dialogue with the given configurations.
        /// </summary>
        public Dialogue(JObject json, Dictionary<String, Dictionary<String, NDStory.Character>> characters)
        {
            // Gets the character.
            var key = json["npc"].Value<String>();
            // "type" picks one variant inside the NPC's group. The selection cards always use the
            // "DEFAULT" variant.
            var type = json["type"].Value<String>();

            Dictionary<String, NDStory.Character> group = null;
            // An unknown npc group leaves Doll null, and the manager then shows the player's name.
            // A known group with an unknown type logs a warning and also leaves Doll null.
            if (characters != null && characters.TryGetValue(key, out group))
            {
                NDStory.Character npc = null;
                if (!group.TryGetValue(type, out npc))
                    dLog.Warning("[NDStory.Dialog] Character not found.\n" + key + ", " + type);
                
                this.Doll = npc;
            }

            // Edit "start" dialogues.
            JToken token;
            // Only dialogues with "background" get a Prop. NDStoryManager reads Prop.Location on
            // every step, so each played dialogue needs one.
            if (json.TryGetValue("background", out token))
            {
                var motion = token["npc_motion"].Value<String>();
                // Keeps the text before the first dot, e.g. "wave.anim" becomes "wave". A motion
                // with no dot is kept whole.
                this.Anim = motion.Split(new char[] { '.' })[0];

                // e.g. "smile" becomes "face_emotion_smile".
                this.Emotion = "face_emotion_" + token["npc_expression"].Value<String>();
                
                this.Prop = new NDStory.Property(token.Value<JObject>());
            }

            // All dialogues have these.
            this.Text = json["text"].Value<String>();
            if (json.TryGetValue("transition", out token))
                this.Transition = token.Value<String>();
        }

        // The dialogue.
        public String Text { get; set; }

        // The character.
        public NDStory.Character Doll { get; set; }

        // The doll gesture.
        public String Emotion { get; set; }

        // The scene background.
        public NDStory.Property Prop { get; set; }

        // The character's gesture animation.
        public String Anim { get; set; }

        // The dialogue's effect.
        public String Transition { get; set; }
    }


    /// <summary>
    /// Holds the data for a single property.
    /// </summary>
    public class Property
    {
        /// <summary>
        /// Creates a new property with the given configurations.
        /// </summary>
        public Property(JObject json)
        {
            var location = json["location"].Value<String>();
            // Capitalises only the first letter, e.g. "PARK" becomes "NDStoryPark". An empty
            // location throws on location[0].
            this.Location = "NDStory" + Char.ToUpper(location[0]) + location.Substring(1).ToLower();
            this.Position = json["npc_position"].Value<Int32>();

            var bgm = json["bgm"].Value<String>();
            // A null or empty name leaves BGM null, which the manager treats as "keep the current
            // music".
            if (!String.IsNullOrEmpty(bgm))
                this.BGM = Resources.Load<AudioClip>("Story/Audio/" + bgm);

            var sfx = json["sound_effect"].Value<String>();
            // Null means no one-shot sound for this step.
            if (!String.IsNullOrEmpty(sfx))
                this.SoundEffect = Resources.Load<AudioClip>("Story/Audio/" + sfx);

            // Plays only if it matches a trigger parameter of the manager's Effect animator.
            this.Particle = json["particle"].Value<String>();
            // The manager recognises "day", "evening" and "night"; any other value leaves the
            // lighting as it was.
            this.Time = json["time"].Value<String>();
        }

        // The location prefab name (not the prefab itself).
        public String Location { get; set; }

        // The character's zone position.
        public Int32 Position { get; set; }

        // The scene background music.
        public AudioClip BGM { get; set; }
        
        // The scene time of the day.
        public String Time { get; set; }
        
        // The particle prefab name (if any).
        public String Particle { get; set; }

        // The scene sound effect.
        public AudioClip SoundEffect { get; set; }
    }


    /// <summary>
    /// Holds the data for a single condition.
    /// </summary>
    public class Condition
    {
        /// <summary>
        /// Creates a new condition with the given configurations.
        /// </summary>
        public Condition(JObject json)
        {
            // This is the NPC group key, not a display name. It indexes Characters and Intimacy.
            this.Name = json["npc"].Value<String>();
            // A "need" of 0 marks an option with no requirement.
            this.Intimacy = json["need"].Value<Int32>();
        }

        // The dialogue text.
        public String Text { get; set; }

        // The character name who'll play this dialogue.
        public String Name { get; set; }

        // The intimacy level required to unlock this condition.
        public Int32 Intimacy { get; set; }
    }
}

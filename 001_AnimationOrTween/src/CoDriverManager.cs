/*
 * Shows rally co-driver pace notes as on-screen icons and spoken samples, driven by the car's
 * progress along the track's catseyes. SetBinding stores the catseye and OSD references and loads
 * the track's note file into m_co_driver_track_map, one entry per call with its absolute trigger
 * catseye, icon and text. Each unpaused Update first checks the current catseye and fires at most
 * one due call, queueing its text in m_audioLeft and adding an icon. It then fades and slides the
 * icons in m_queue_sprite, and speaks one sample whenever no speech is playing. Driving the wrong
 * way or jumping far along the track clears the icons and pending speech and moves the call index.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using System.Text.RegularExpressions;

public class CoDriverManager : MonoBehaviour
{
    /// <summary>
    /// Calls in file order, walked by m_map_current_id; the index stepping and
    /// placeCoDriverAtCatsEye's forward scan expect catseye_id to rise along the list.
    /// </summary>
    public List<CoDriverId> m_co_driver_track_map = new List<CoDriverId>();
    /// <summary>
    /// Icons on screen, oldest first: AddSprite appends and lays them out, drawCoDriverCalls fades,
    /// slides and removes them, and a wrong-way or resync clears them all.
    /// </summary>
    List<CoDriverQueueId> m_queue_sprite = new List<CoDriverQueueId>();

    public const float CO_DRIVER_ICONS_MAX = 2;
    // in s
    public const float CO_DRIVER_LIFE = 0.3f;
    /// <summary>
    /// drawCoDriverCalls adds Time.deltaTime / FADE_IN_TIME to alpha each frame, so at 60 fps an
    /// icon reaches full alpha after 12 frames.
    /// </summary>
    public const float FADE_IN_TIME = 0.2f;
    /// <summary>
    /// RemoveCoDriverCallId subtracts Time.deltaTime / FADE_OUT_TIME per frame, so an icon at full
    /// alpha takes 2 s to vanish.
    /// </summary>
    public const float FADE_OUT_TIME = 2.0f;
    /// <summary>
    /// Catseye gap between the car and the next call beyond which checkCurrentCatsEye treats
    /// progress as a jump and resyncs through placeCoDriverAtCatsEye instead of firing the skipped
    /// calls one per frame.
    /// </summary>
    const int MAX_RESET_DIFFERENCE_CATSEYE = 100;

    // Useful data structures
    public struct codriver_icon_data
    {
        /// <summary>
        /// One table row: icon texture, the text searched for in a note line, and whether the icon
        /// is mirrored; right-hand rows reuse the left textures with rightTurn set.
        /// LoadCoDriverFile takes the first row whose text occurs in the line, so "Open Hairpin
        /// Left" must come before "Hairpin  Left", and a line matches a turn row only if it has the
        /// same double spacing between words.
        /// </summary>
        string texture_name;
        string textfile_co_driver_call;
        bool rightTurn;
        public codriver_icon_data(string texture, string textfile_string,bool rightTurn)
        {
            texture_name = texture;
            textfile_co_driver_call = textfile_string;
            this.rightTurn = rightTurn;
        }
        public string TName
        {
            get { return texture_name; }
        }
        public string Tfile_string
        {
            get { return textfile_co_driver_call; }
        }
        public bool Tright_turn
        {
            get { return rightTurn; }
        }
    }
    // static structure listing all the icons

    static codriver_icon_data[] co_driver_db_map = new codriver_icon_data[]
    {
          new codriver_icon_data("cd_icon_6_l", "Six  Left",false),
          new codriver_icon_data("cd_icon_5_l", "Five  Left",false),
          new codriver_icon_data("cd_icon_4_l", "Four  Left",false),
          new codriver_icon_data("cd_icon_3_l", "Three  Left",false),
          new codriver_icon_data("cd_icon_2_l", "Two  Left",false),
          new codriver_icon_data("cd_icon_1_l_o", "Open Hairpin  Left",false),
          new codriver_icon_data("cd_icon_1_l","Hairpin  Left",false),
          new codriver_icon_data("cd_icon_1_l","hairpin  Left",false),
          new codriver_icon_data("cd_icon_6_l", "Six  Right",true),
          new codriver_icon_data("cd_icon_5_l", "Five  Right",true),
          new codriver_icon_data("cd_icon_4_l", "Four  Right",true),
          new codriver_icon_data("cd_icon_3_l", "Three  Right",true),
          new codriver_icon_data("cd_icon_2_l", "Two  Right",true),
          new codriver_icon_data("cd_icon_1_l_o", "Open Hairpin  Right",true),
          new codriver_icon_data("cd_icon_1_l","Hairpin  Right",true),
          new codriver_icon_data("cd_icon_1_l","hairpin  Right",true),
          new codriver_icon_data("cd_icon_jump_r", "Jump",false),
          new codriver_icon_data("cd_icon_bridge", "Bridge",false),
          new codriver_icon_data(string.Empty, "Gates",false), // empty so it can check the distance
          new codriver_icon_data("cd_icon_crest", "Crest",false),
          new codriver_icon_data("cd_icon_caution_r", "Rocks",false), 
          new codriver_icon_data("cd_icon_caution_r", "Onto",false), 
          new codriver_icon_data("cd_icon_caution_r", "Caution",false),
          new codriver_icon_data(string.Empty, "Straight",false), 
          new codriver_icon_data(string.Empty, "OK",false) 
    };

    // These are the default/desired positions of the job icons, in percentage x,y
    const int g_driver_icon_std_width = 10;
    const int g_driver_icon_std_gap = 2;
    /// <summary>
    /// Y position in percent shared by every icon; each SetPositionPercent call in this class uses
    /// it.
    /// </summary>
    const int g_driver_icon_std_displacement = 12;
    /// <summary>
    /// X slots in screen percent: the newest icon appears at the right (51) or, when alone, at the
    /// centre (45); older ones slide to the left (39) before fading.
    /// </summary>
    const float m_pos_left = 39;
    const float m_pos_right = 51;
    const float m_pos_center = 45;

    // place holders with the data
    public struct CoDriverId
    {
        /// <summary>
        /// Absolute catseye at which the call fires: the offset from the file plus
        /// CatseyesManager.GetStartPositionCatseye().
        /// </summary>
        public int catseye_id;
        public string texture_name;
        /// <summary>
        /// Raw note text after the dash; PlayAudioSample splits it into known phrases.
        /// </summary>
        public string audioLine;
        /// <summary>
        /// Number from the text divided by 4 (see ObtainNumberOutOfStr), carried into the queue
        /// entry as catseye_life.
        /// </summary>
        public int distance_life;
        /// <summary>
        /// Passed to OSD.CreateSprite when the icon is created.
        /// </summary>
        public bool flipTexture;
        public CoDriverId(int ce_id, string texture, string audio_str, int distance_int,bool flipTexture)
        {
            texture_name = texture;
            catseye_id = ce_id;
            audioLine = audio_str;
            distance_life = distance_int;
            this.flipTexture = flipTexture;
        }
        
    }

    /// <summary>
    /// One icon on screen. It is a struct, so the code copies an entry, edits the copy and stores
    /// it back; assigning a field of a list element directly would not compile.
    /// </summary>
    public struct CoDriverQueueId
    {
        public int starting_catseye;
        public int catseye_life;
        public float creation_time;
        /// <summary>
        /// X percentages: initial_pos is applied once when the icon is added, final_pos is where
        /// drawCoDriverCalls slides it; the 50 defaults are replaced by AddSprite's layout for the
        /// newest icon.
        /// </summary>
        public float initial_pos;
        public float final_pos;
        /// <summary>
        /// Once set, the icon loses alpha every frame until removed; AddSprite sets it on icons
        /// pushed out of the two visible slots.
        /// </summary>
        public bool to_fade_out;
        public UISprite sprite;
        public CoDriverQueueId(int catseye_ini, int life,  UISprite sprite,float creation_t)
        {
            starting_catseye = catseye_ini;
            catseye_life = life;
            this.sprite     = sprite;
            creation_time   = creation_t;
            initial_pos = 50;
            final_pos   = 50;
            to_fade_out = false;
        }
    }

    OSD m_osd;
    CatseyesManager m_catsEyeManager;

    /// <summary>
    /// Index of the next call not yet fired; it equals Count once every call has fired.
    /// </summary>
    int m_map_current_id;

    /// <summary>
    /// Space-separated phrases still to be spoken; speakNext consumes one leading phrase per
    /// finished sample.
    /// </summary>
    string m_audioLeft = string.Empty;
    /// <summary>
    /// A single deferred raw call line, kept when a call arrives while older speech is pending;
    /// speakNext moves it unchanged into m_audioLeft once that runs out.
    /// </summary>
    string m_waitingLine = string.Empty;
    /// <summary>
    /// Icon slide speed in screen percent per second; 10 moves an icon from the right slot to the
    /// left slot (12 percent) in 1.2 s.
    /// </summary>
    float m_speed = 10;

    /// <summary>
    /// Known phrases in priority order. PlayAudioSample repeatedly takes the first entry found
    /// anywhere in a line, so multi-word phrases must precede the words they contain, and the
    /// spoken order follows this table rather than the line.
    /// </summary>
    readonly string[] OrderedCalls = {
                                       "Straight",
                                       "And",
                                       "Into",
                                       "30M",
                                       "150M",
                                       "70M",
                                       "100M",
                                       "120M",
                                       "50M",
                                       "200M",
                                       // Place holder for "Gates"
                                       "Post  Outside", // Must be before words like "Left" and "Inside"
                                       "Rocks  Care  Inside",
                                       "Rocks  Caution  Outside",
                                       "Care",
                                       "Caution",
                                       // Place holder for "Crest"
                                       "Very Long",
                                       "Long",
                                       "Turn",
                                       "One",
                                       "Two",
                                       "Three",
                                       "Four",
                                       "Five",
                                       "Six",
                                       "Open Hairpin",
                                       "Hairpin",
                                       "Left",
                                       "Right",
                                       "Tightens", // "Tightens left" -> "Tightens"
                                       "Opens",  // "Opens right" -> "Opens"
                                       "Narrows",
                                       "Over  Bridge", // Must be before words like "Left" and "Inside"
                                       "Over  Crest",
                                       "Over  Jump",
                                       "Through  Gate",
                                       "Jump Maybe",
                                       "Jump",
                                       //Keep "Crest" within two words from "Over" e.g. II "Over   The   Crest";
                                       "Crest",
                                       "Bad Camber",
                                       "Don't Cut",
                                       "Ok",
                                       "Onto Gravel",
                                       "Onto Tarmac",
                                       };

    // Methods

    public void SetBinding(string track, CatseyesManager cats_eye_man, OSD osd)
    {
        // Only logs and carries on; LoadCoDriverFile below calls GetStartPositionCatseye on the
        // catseye manager.
        if (cats_eye_man == null || osd == null)
            DebugLite.LogError("Co-Driver Manager ERROR: CatseyesManager or OSD reference is null");
            

        m_osd = osd;
        m_catsEyeManager = cats_eye_man;
        // Must follow the assignments above because loading reads the start catseye. Entries are
        // appended, so binding twice without clearing the list loads the calls again.
        LoadCoDriverFile(track);
        
        // With no calls loaded the index keeps its value; the bound checks in checkCurrentCatsEye
        // then leave it idle.
        if (0 < m_co_driver_track_map.Count)
            m_map_current_id = 0;
    }

    /// <summary>
    /// Takes the first run of digits (15 if none) and divides by 4 with integer division: "100M
    /// Left" gives 25, "Left" gives 3.
    /// </summary>
    public int ObtainNumberOutOfStr(string current_str)
    {
        int ret_val = 15; // default value
        string number_str = Regex.Match(current_str, @"\d+").Value;
        if (number_str.Length > 0)
            ret_val = int.Parse(number_str);

        // Each catseye is 4 metres long apparently. Non-catseye co-driver calls are every 15 metres by default.
        return ret_val / 4;
    }

    public void LoadCoDriverFile(string track)
    {
        // Resources.Load resolves this path inside a Resources folder, and the file must import as
        // a TextAsset.
        string fileLocation = "Art/Tracks/" + track + "/Co-driver";
        TextAsset coDriverTextFile = (TextAsset)Resources.Load(fileLocation, typeof(TextAsset));

        StringReader reader = new StringReader(coDriverTextFile.text);

        // Drop header
        string line = reader.ReadLine();
        // Four reads in all: the first three lines are header, and the fourth is the first entry,
        // handled by the loop.
        line = reader.ReadLine();
        line = reader.ReadLine();
        line = reader.ReadLine();

        char[] separator = { ' ' };

        while (line != null)
        {
            // The second space-separated token is the catseye offset; for a line shaped like "x 12
            // - Four  Left", the offset is 12 and the text, which starts two characters after the
            // first '-', is "Four  Left".
            int track_map_id = int.Parse(line.Split(separator)[1], CultureInfo.InvariantCulture);
            string current_str = line.Substring(line.IndexOf('-') + 2);
            int distance = ObtainNumberOutOfStr(current_str);
            // Texture starts empty; if the lookup below finds nothing, the call still speaks but
            // AddSprite shows no icon.
            CoDriverId new_id = new CoDriverId(track_map_id + m_catsEyeManager.GetStartPositionCatseye(), string.Empty, current_str, distance,false);

            for (int i = 0; i < co_driver_db_map.Length; i++)
            {
                // The first containing row wins, so table order decides overlaps; a row with an
                // empty texture, such as "Gates", also ends the search.
                if (current_str.Contains(co_driver_db_map[i].Tfile_string))
                {
                    new_id.texture_name = co_driver_db_map[i].TName;
                    new_id.flipTexture = co_driver_db_map[i].Tright_turn;
                    break;
                }
            }

            if (new_id.texture_name.Length == 0)
            {
                // Fallback for lines the table missed that open with a direction: a plain six
                // icon, mirrored for right.
                if (current_str.StartsWith("Right"))
                {
                    new_id.texture_name = "cd_icon_6_l";
                    new_id.flipTexture = true;
                }
                else if (current_str.StartsWith("Left"))
                {
                    new_id.texture_name = "cd_icon_6_l";
                    new_id.flipTexture = false;
                }
            }

            m_co_driver_track_map.Add(new_id);
                        
            line = reader.ReadLine();
        }

        // Clears pending speech so a freshly loaded track starts silent.
        m_audioLeft = string.Empty;
    }

    private void checkCurrentCatsEye()
    {
        int new_catseyes_id = m_catsEyeManager.GetCurrentCatsEyeID();
        // Wrong way: step the call index back by one when it is past the end or its call lies
        // ahead of the car, so the call behind is re-armed; at most one step per frame, floored at
        // 0.
        if (m_catsEyeManager.IsWrongWay())
        {
            if (m_map_current_id >= m_co_driver_track_map.Count || m_map_current_id < m_co_driver_track_map.Count &&
                m_co_driver_track_map[m_map_current_id].catseye_id > new_catseyes_id)
            {
                m_map_current_id--;
                if (m_map_current_id < 0)
                    m_map_current_id = 0;
            }

            // Removes from the end so RemoveAt does not shift entries still to be visited.
            for (int i = m_queue_sprite.Count - 1; i >= 0; i--)
            {
                UnityEngine.Object.Destroy(m_queue_sprite[i].sprite.gameObject);
                m_queue_sprite.RemoveAt(i);

            }

            // Drops pending speech; m_waitingLine is left as it is.
            m_audioLeft = string.Empty;            
        }
        else if(m_map_current_id < m_co_driver_track_map.Count)
	    {

            // Resync when the car is 100 or more catseyes past the next call, or 100 or more short
            // of it while the previous call is also ahead; e.g. next call at 200 and car at 310
            // gives 110, so the index jumps to the first call at or beyond 310 instead of firing
            // the skipped ones.
            if (new_catseyes_id - m_co_driver_track_map[m_map_current_id].catseye_id >= MAX_RESET_DIFFERENCE_CATSEYE ||
                (m_co_driver_track_map[m_map_current_id].catseye_id - new_catseyes_id >= MAX_RESET_DIFFERENCE_CATSEYE &&
                 m_map_current_id > 0 && m_co_driver_track_map[m_map_current_id - 1].catseye_id > new_catseyes_id))
                placeCoDriverAtCatsEye(new_catseyes_id);

            // Rechecks the bound because the resync can leave the index at Count. Only one call
            // fires per frame; further due calls fire on the following frames.
            if (m_map_current_id < m_co_driver_track_map.Count  && m_co_driver_track_map[m_map_current_id].catseye_id <= new_catseyes_id)
            {
                PlayAudioSample(m_co_driver_track_map[m_map_current_id].audioLine);
                // The car's current catseye, not the call's own, is stored as the icon's starting
                // catseye.
                AddSprite(m_co_driver_track_map[m_map_current_id].texture_name, new_catseyes_id, m_co_driver_track_map[m_map_current_id].distance_life, Time.time, m_co_driver_track_map[m_map_current_id].flipTexture);
                ++m_map_current_id;
            }
	    }    
    }

    private void placeCoDriverAtCatsEye(int new_catseye_id)
    {
        
        // Needs a valid index, which the caller guarantees. If the car sits on the current call's
        // catseye the index stays; otherwise the scan restarts from 0 when that call is ahead of
        // the car, else continues forward, and stops at the first call at or beyond the car, or at
        // Count.
        if (m_co_driver_track_map[m_map_current_id].catseye_id != new_catseye_id)
        {
            int cd_map_new = m_map_current_id;
            if (m_co_driver_track_map[cd_map_new].catseye_id > new_catseye_id)
                cd_map_new = 0; // Start at the beginning

            while (cd_map_new < m_co_driver_track_map.Count &&
                m_co_driver_track_map[cd_map_new].catseye_id < new_catseye_id)
                ++cd_map_new;

            m_map_current_id = cd_map_new;
        }

        // Icons and pending speech belong to the old position, so they are cleared even when the
        // index did not change.
        for (int i = m_queue_sprite.Count - 1; i >= 0; i--)
        {
            UnityEngine.Object.Destroy(m_queue_sprite[i].sprite.gameObject);
            m_queue_sprite.RemoveAt(i);

        }

        m_audioLeft = string.Empty;
    }

    private void AddSprite(string texture_name, int current_catseye, int catseye_life, float creation_t,bool rightTurn)
    {
        // An empty texture, e.g. for "Gates" or "Straight", adds nothing and leaves the layout
        // unchanged.
        if (texture_name.Length > 0)
        {
            UISprite sprite = m_osd.CreateSprite(texture_name, Vector3.zero, Vector2.zero, UIWidget.Pivot.TopLeft, rightTurn);
            m_queue_sprite.Add(new CoDriverQueueId(current_catseye, catseye_life, sprite, creation_t));
            // Starts invisible; drawCoDriverCalls fades it in.
            m_queue_sprite[m_queue_sprite.Count - 1].sprite.alpha = 0;
        
            //initial position will be right or center, now set the initial and final position of central element
            if (m_queue_sprite.Count == 3)
            {
                // Three icons: the oldest slides left and fades out, the middle one slides left
                // into the visible left slot, and the new one appears at the right.
                CoDriverQueueId obj_1 = m_queue_sprite[0];
                CoDriverQueueId obj_2 = m_queue_sprite[1];
                CoDriverQueueId obj_3 = m_queue_sprite[2];

                obj_1.final_pos = m_pos_left;
                obj_1.to_fade_out = true;

                obj_2.final_pos = m_pos_left;

                obj_3.initial_pos = m_pos_right;
                obj_3.final_pos = m_pos_right;
                obj_3.to_fade_out = false;
                
                m_queue_sprite[0] = obj_1;
                m_queue_sprite[1] = obj_2;
                m_queue_sprite[2] = obj_3;
            }
            else if(m_queue_sprite.Count == 2)
            {
                // Two icons: the older slides from wherever it is to the left slot, and the new
                // one appears at the right.
                CoDriverQueueId obj_1 = m_queue_sprite[0];
                CoDriverQueueId obj_2 = m_queue_sprite[1];

                obj_1.final_pos = m_pos_left;

                obj_2.initial_pos = m_pos_right;
                obj_2.final_pos = m_pos_right;
                obj_2.to_fade_out = false;

                m_queue_sprite[0] = obj_1;
                m_queue_sprite[1] = obj_2;
            }
            else if (m_queue_sprite.Count == 1)
            {

                // A lone icon appears at the centre and stays there.
                CoDriverQueueId obj_1 = m_queue_sprite[0];

                obj_1.initial_pos = m_pos_center;
                obj_1.final_pos = m_pos_center;
                obj_1.to_fade_out = false;

                m_queue_sprite[0] = obj_1;
            }
            else if (m_queue_sprite.Count > 3)
            {
                // More than three happens when new calls arrive while older icons are still fading
                // (a fade takes up to 2 s): everything but the last two is sent left and faded.
                for (int i = 0; i < m_queue_sprite.Count - 2; i++)
                {
                    CoDriverQueueId obj = m_queue_sprite[i];
                    obj.final_pos = m_pos_left;
                    obj.to_fade_out = true;
                    m_queue_sprite[i] = obj;

                }
                CoDriverQueueId obj_2 = m_queue_sprite[m_queue_sprite.Count - 2];
                CoDriverQueueId obj_3 = m_queue_sprite[m_queue_sprite.Count - 1];

                obj_2.final_pos = m_pos_left;

                obj_3.initial_pos = m_pos_right;
                obj_3.final_pos = m_pos_right;
                obj_3.to_fade_out = false;

                m_queue_sprite[m_queue_sprite.Count - 2] = obj_2;
                m_queue_sprite[m_queue_sprite.Count - 1] = obj_3;

            }else
            {
                DebugLite.LogError("CODriver Calls ERROR: this shouldn't happen. Codriver calls elements is: " + m_queue_sprite.Count);
            }

            //set to initial position
            m_queue_sprite[m_queue_sprite.Count - 1].sprite.SetPositionPercent(
                new Vector3(m_queue_sprite[m_queue_sprite.Count - 1].initial_pos, g_driver_icon_std_displacement));
        }
    }

    //return -1 if we have deleted the driver call, i of the next position to check otherwise
    int RemoveCoDriverCallId(int i)
    {
        // One frame of fade-out, starting from whatever alpha the icon has reached.
        m_queue_sprite[i].sprite.alpha -= (Time.deltaTime / FADE_OUT_TIME);
        if (m_queue_sprite[i].sprite.alpha <= 0)
        {
            UnityEngine.Object.Destroy(m_queue_sprite[i].sprite.gameObject);
            m_queue_sprite.RemoveAt(i);
            i--; //lets not forget that current position has been erased
            //update position if necessary
            if (m_queue_sprite.Count == 1)
            {
                // When one icon remains it is sent back to the centre slot, whichever side it was
                // on.
                CoDriverQueueId obj_1 = m_queue_sprite[0];
                obj_1.final_pos = m_pos_center;
                m_queue_sprite[0] = obj_1;
            }
        }
        // This is -1 after removing index 0; the caller's loop increment brings it back to 0, so
        // the element that shifted down is not skipped.
        return i;
    }

    private void drawCoDriverCalls()
    {
        // Every unpaused frame, each icon fades in until it is marked or older than 0.5 s, then
        // fades out, and meanwhile slides toward final_pos.
        for (int i = 0; i < m_queue_sprite.Count; i++)
        {
            //update Life
            if (m_queue_sprite[i].to_fade_out || Time.time - m_queue_sprite[i].creation_time > 0.5f)
            {
                {
                    // With a 0.2 s fade-in and fading from 0.5 s, an icon is at full alpha from
                    // about 0.2 s to 0.5 s after creation; the flag is stored so it keeps fading
                    // on later frames.
                    CoDriverQueueId obj = m_queue_sprite[i];
                    obj.to_fade_out = true;
                    m_queue_sprite[i] = obj;
                }
                //fade out
                i = RemoveCoDriverCallId(i);
                
            }
            else
            {
                
                //fade IN
                m_queue_sprite[i].sprite.alpha+= Time.deltaTime / FADE_IN_TIME;
                if (m_queue_sprite[i].sprite.alpha >= 1)
                    m_queue_sprite[i].sprite.alpha = 1;

            }

            // Skips the move when index 0 was just removed and i is -1.
            if (i < m_queue_sprite.Count && i >= 0)
            {
                float current_pos = m_queue_sprite[i].sprite.GetPositionPercent().x;

                if (current_pos != m_queue_sprite[i].final_pos)
                {
                    // Steps toward final_pos at m_speed percent per second and clamps so it never
                    // overshoots; e.g. at x 51 heading to 39 with a 0.02 s frame it moves to 50.8.
                    float sign = Mathf.Sign(m_queue_sprite[i].final_pos - current_pos);
                    float current_speed = Time.deltaTime * m_speed;
                    float current_x = current_pos + sign * current_speed;
                    current_x = sign < 0
                                    ? Mathf.Max(current_x, m_queue_sprite[i].final_pos)
                                    : Mathf.Min(current_x, m_queue_sprite[i].final_pos);

                    m_queue_sprite[i].sprite.SetPositionPercent(new Vector3(current_x, g_driver_icon_std_displacement));
                }
                else
                {
                    // Already at the target: re-applies the same x with the fixed y.
                    m_queue_sprite[i].sprite.SetPositionPercent(new Vector3(current_pos, g_driver_icon_std_displacement));
                }
            }
        }
    }

    bool speechMatch(ref string line, string match, string sample)
    {
        bool speechMatch = false;
        // On a prefix match, the phrase and the spaces after it are removed and its sample is
        // played; a match is reported even if playback fails, so the phrase is consumed either
        // way.
        if (line.StartsWith(match) == true)
        {
            line = line.Substring(match.Length);
            line = line.TrimStart(new char[] { ' ' });

            AudioObject audioObject = AudioController.Play(sample);

            if (audioObject == null)
                DebugLite.LogError("FAILED TO SAY " + sample);

            speechMatch = true;
        }
        return speechMatch;
    }

    private void speakNext(ref string scriptLine)
    {
        // Built-in Unity Mono 2.6.5 lib doesnt have String.StartsWith(char) so don't use 'switch'
        while (scriptLine.Length > 0)
        {
            // Splits on the first character: digits and letters before 'M' search the first list,
            // the rest search the second. Every match breaks, so each call plays at most one
            // sample; e.g. "Four Left" plays FOUR and leaves "Left". Order matters where one
            // phrase prefixes another, such as "Jump Maybe" before "Jump".
            if (scriptLine[0] < 'M')
            {
                if (speechMatch(ref scriptLine, "30M", "30")) break;
                if (speechMatch(ref scriptLine, "50M", "50")) break;
                if (speechMatch(ref scriptLine, "70M", "70")) break;
                if (speechMatch(ref scriptLine, "100M", "100")) break;
                if (speechMatch(ref scriptLine, "120M", "120")) break;
                if (speechMatch(ref scriptLine, "150M", "150")) break;
                if (speechMatch(ref scriptLine, "200M", "200")) break;
                if (speechMatch(ref scriptLine, "And", "AND")) break;
                if (speechMatch(ref scriptLine, "Bad Camber", "badcamber")) break;
                if (speechMatch(ref scriptLine, "Care", "CARE")) break;
                if (speechMatch(ref scriptLine, "Caution", "CAUTION")) break;
                if (speechMatch(ref scriptLine, "Crest", "CREST")) break;
                if (speechMatch(ref scriptLine, "Don't Cut", "DONTCUT")) break;
                if (speechMatch(ref scriptLine, "Five", "FIVE")) break;
                if (speechMatch(ref scriptLine, "Four", "FOUR")) break;
                if (speechMatch(ref scriptLine, "Hairpin", "HAIRPIN")) break;
                if (speechMatch(ref scriptLine, "Into", "INTO")) break;
                if (speechMatch(ref scriptLine, "Jump Maybe", "jump_maybe")) break;
                if (speechMatch(ref scriptLine, "Jump", "jump")) break;
                if (speechMatch(ref scriptLine, "Left", "LEFT")) break;
                if (speechMatch(ref scriptLine, "Long", "LONG")) break;
                DebugLite.LogWarning("No speech data for script line: " + scriptLine);
            }
            else
            {
                if (speechMatch(ref scriptLine, "Narrows", "narrows")) break;
                if (speechMatch(ref scriptLine, "Ok", "OK")) break;
                if (speechMatch(ref scriptLine, "One", "ONE")) break;
                if (speechMatch(ref scriptLine, "Onto Gravel", "onto_gravel")) break;
                if (speechMatch(ref scriptLine, "Onto Tarmac", "onto_tarmac")) break;
                if (speechMatch(ref scriptLine, "Open Hairpin", "openhairpin")) break;
                if (speechMatch(ref scriptLine, "Opens", "OPENS")) break;
                if (speechMatch(ref scriptLine, "Over  Bridge", "OVERBR")) break;
                if (speechMatch(ref scriptLine, "Over  Crest", "OVERCRES")) break;
                if (speechMatch(ref scriptLine, "Over  Jump", "OVERJUMP")) break;
                if (speechMatch(ref scriptLine, "Post  Outside", "POST")) break;
                if (speechMatch(ref scriptLine, "Right", "RIGHT")) break;
                if (speechMatch(ref scriptLine, "Six", "six")) break;
                if (speechMatch(ref scriptLine, "Straight", "straight")) break;
                if (speechMatch(ref scriptLine, "Three", "THREE")) break;
                if (speechMatch(ref scriptLine, "Through  Gate", "THRUGATE")) break;
                if (speechMatch(ref scriptLine, "Tightens", "TIGHTENS")) break;
                if (speechMatch(ref scriptLine, "Turn", "turn")) break;
                if (speechMatch(ref scriptLine, "Two", "TWO")) break;
                if (speechMatch(ref scriptLine, "Rocks  Care  Inside", "ROCKS_CARE_INSIDE")) break;
                if (speechMatch(ref scriptLine, "Rocks  Caution  Outside", "ROCKS_CAUTION_OUTSIDE")) break;
                if (speechMatch(ref scriptLine, "Very Long", "verylong")) break;
                DebugLite.LogWarning("No speech sample for script line: " + scriptLine);
            }

            // Eek! If we haven't broken by now then nothing matches

            scriptLine = string.Empty;
            // The loop body runs at most once; with no match, the rest of the line has just been
            // discarded.
            break;
        }

        // When this line is used up, a deferred call becomes the next text to speak, as raw note
        // text; otherwise the remainder waits for the next Update.
        if (scriptLine.Length == 0 && m_waitingLine.Length > 0)
        {
            m_audioLeft = m_waitingLine;
            m_waitingLine = string.Empty;
        }
        else
        {
            m_audioLeft = scriptLine;
        }
    }

    private void PlayAudioSample(string audioLine)
    {
        // Builds speech text rather than playing it: phrases found in audioLine are appended to
        // m_audioLeft for speakNext. If speech is pending and a line is already deferred, the new
        // line replaces the deferred one and nothing is appended; if nothing is deferred, the
        // phrases go after the pending text.
        if (m_audioLeft.Length > 0)
        {
            // For now we delay the next callout until later, it might be better to delay this one.
            DebugLite.LogWarning("Codriver still waiting to say " + m_audioLeft + " before " + audioLine);

            if (m_waitingLine.Length > 0)
            {
                DebugLite.LogError("Codriver queue overflow, discarding " + m_waitingLine);
                m_waitingLine = audioLine;
                return;
            }
        }

        // Each pass takes the first OrderedCalls phrase found anywhere in the line, so "Four
        // Left" becomes "Four Left", and "Left  Four" also becomes "Four Left" because "Four"
        // precedes "Left" in the table.
        while (audioLine.Length > 0)
        {
            int audioLineLength = audioLine.Length;
            for (int i = 0; i < OrderedCalls.Length; ++i)
            {
                string word = OrderedCalls[i];

                // Look for 'word' anywhere in the 'audioLine'
                int index = audioLine.IndexOf(word);
                if (index >= 0)
                {
                    if (m_audioLeft.Length > 0)
                        m_audioLeft += " "; //don't put a space before the first entry

                    m_audioLeft += word;

                    // Remove it from the audioLine
                    if (audioLine.Length == index + word.Length)
                        audioLine = audioLine.Remove(index, word.Length);
                    else
                        audioLine = audioLine.Remove(index, word.Length + 2); //remove '+2' because we want to leave 1 space

                    break;
                }
            }

            // We can't find anything that matches
            if (audioLine.Length == audioLineLength)
            {
                DebugLite.LogError("CoDriver: Unable to say " + audioLine);
                audioLine = string.Empty;
                break;
            }
        }
    }

    void Update()
    {
        // Nothing advances while paused, so icons freeze and pending speech waits.
        if (!GameState_Race.IsGameStateRacePaused())
        {
            // A newly due call adds its icon and text before this frame's fades and speech run.
            checkCurrentCatsEye();

            drawCoDriverCalls();
            // Say anything?
            if (m_audioLeft.Length > 0 && AudioController.GetPlayingAudioObjectsInCategory("Speech", true).Length == 0)
            {
                // One phrase at a time, only once no Speech-category audio is playing, so phrases
                // chain across frames.
                speakNext(ref m_audioLeft);
            }
        }
    }
}

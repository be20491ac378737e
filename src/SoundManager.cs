/*
 * Plays background music and sound effects through the AudioSource components on its own
 * GameObject, using AudioClips kept in a table keyed by name. Track 0 of m_Tracks is music, and
 * tracks 1 and up are effects. One instance is shared through s_Instance: getInstance creates it
 * from a Resources prefab when none exists, and a scene copy claims it in Awake. Clips must be
 * loaded with Init or Add before playing, because the play calls only look names up.
 */
using UnityEngine;
using System.Collections;

public class SoundManager : MonoBehaviour
{
    private static SoundManager s_Instance = null;

    Hashtable m_Clips = new Hashtable();
    /// <summary>
    /// CommonInit fills this in component order; it stays null on an instance that never ran
    /// CommonInit.
    /// </summary>
    AudioSource[] m_Tracks;

    public bool dontDestroy = true;

    public static SoundManager getInstance()
    {
        if (s_Instance == null)
        {
            // If the prefab is active, its Awake runs inside Instantiate and may already set
            // s_Instance and call CommonInit. The repeat below just reads the same AudioSources
            // again.
            GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/prefSM"));
            s_Instance = obj.GetComponent<SoundManager>();

            if (s_Instance == null)
            {
                Debug.LogError("SoundManager getInstance() is null");
                // Returns null without removing the new object, so the next call instantiates
                // another one.
                return s_Instance;
            }
            else
            {
                s_Instance.CommonInit();
            }
        }

        return s_Instance;
    }

    void Awake()
    {
        // A later SoundManager leaves s_Instance pointing at the first one and never runs
        // CommonInit itself.
        if (s_Instance == null)
        {
            s_Instance = this;
            CommonInit();
        }
        // Keeps the shared instance across scene loads, which is not necessarily this object.
        if (dontDestroy) DontDestroyOnLoad(s_Instance);

    }

    void CommonInit()
    {
        m_Tracks = GetComponents<AudioSource>();
    }

    void Start()
    {


    }

    void Update()
    {

    }

    public void Init(AssetBundle p_Bundle, string[] p_SoundList, bool p_Append)
    {
        // With p_Append true, loaded names stay, and a name loaded again is overwritten by the new
        // clip.
        if (!p_Append) m_Clips.Clear();

        if (p_Bundle == null)
        {
            foreach (string Name in p_SoundList)
            {
                // A clip that is not found is skipped without a message; a later play of that name
                // logs an error.
                AudioClip clip = (AudioClip)Resources.Load(Name, typeof(AudioClip));
                if (clip != null) m_Clips[Name] = clip;
            }
        }
        else
        {
            foreach (string Name in p_SoundList)
            {
                AudioClip clip = (AudioClip)p_Bundle.Load(Name, typeof(AudioClip));
                if (clip != null)
                {
                    m_Clips[Name] = clip;
                    Debug.Log("AudioCLip Loaded " + Name);
                }
            }
        }
    }


    public void Remove(string[] p_SoundList)
    {
        foreach (string Name in p_SoundList)
        {
            if (m_Clips.ContainsKey(Name)) m_Clips.Remove(Name);
        }
    }

    public void Add(string sound)
    {
        AudioClip clip = (AudioClip)Resources.Load(sound, typeof(AudioClip));
        if (clip != null) m_Clips[sound] = clip;
    }

    public void Remove(string sound)
    {
        if (m_Clips.ContainsKey(sound)) m_Clips.Remove(sound);
    }

    public void StopAll()
    {
        BgmStop();
        // The loop starts at 1 because track 0 is music, which BgmStop above already stopped.
        for (int i = 1; i < m_Tracks.Length; i++)
        {
            if (m_Tracks[i] != null) SeStop(i);
        }
    }

    AudioClip AudioClipGet(string p_Name)
    {
        if (m_Clips.ContainsKey(p_Name)) return (AudioClip)m_Clips[p_Name];
        return null;
    }

    public void SePlay(int p_nTrackNo, string p_Name)
    {
        // The clip is assigned before the null check, so an unknown name also clears the clip on
        // that track. Index 0 would hit the music track.
        m_Tracks[p_nTrackNo].clip = AudioClipGet(p_Name);
        if (m_Tracks[p_nTrackNo].clip == null)
        {
            Debug.LogError("SePlay Error. AUdioCLip is null :" + p_Name);
            return;
        }
        m_Tracks[p_nTrackNo].Play();
    }

    public void SeStop(int p_nTrackNo)
    {
        if (m_Tracks[p_nTrackNo] != null)
        {
            m_Tracks[p_nTrackNo].Stop();
        }
    }

	public void BgmPlay(string p_Name)
	{
		BgmPlay(p_Name, true);
	}

    public void BgmPlay(string p_Name, bool p_Loop)
    {

        // As in SePlay, an unknown name leaves the music track with no clip.
        m_Tracks[0].clip = AudioClipGet(p_Name);
        if (m_Tracks[0].clip == null)
        {
            Debug.LogError("SePlay Error. AudioCLip is null");
            return;
        }
        m_Tracks[0].loop = p_Loop;
        m_Tracks[0].Play();
    }

    public void BgmStop()
    {
        if (m_Tracks[0] != null)
        {
            m_Tracks[0].Stop();
        }
    }
}

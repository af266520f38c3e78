/*
 * Caps the frame rate at fpsTarget and draws a measured FPS in red at the top left, surviving
 * scene loads.
 */
using UnityEngine;

public class ShowFPS : MonoBehaviour
{
    public int fpsTarget = 60; //fps number
    public float updateInterval = 0.5f;
    private float lastInterval;
    private int frames = 0;
    private float fps;
    private GUIStyle titleStyle2;
    // Use this for initialization
    void Start()
    {
        Application.targetFrameRate = fpsTarget;
        DontDestroyOnLoad(this.gameObject);
        lastInterval = Time.realtimeSinceStartup;
        frames = 0;
    }
    // Update is called once per frame
    void Update()
    {
        frames++;
        float timeNow = Time.realtimeSinceStartup;
        // Averages over each window: for example, 31 frames counted in 0.5 s gives 62 fps, then
        // the count restarts.
        if (timeNow >= lastInterval + updateInterval)
        {
            fps = frames / (timeNow - lastInterval);
            frames = 0;
            lastInterval = timeNow;
        }

        titleStyle2 = new GUIStyle();
        titleStyle2.fontSize = 46;
        titleStyle2.normal.textColor = new Color(0.99609375f, 0f, 0f, 1f);
    }
    void OnGUI()
    {
        GUI.Label(new Rect(20, 20, 400, 120), fps.ToString(), titleStyle2);
    }
}

/*
 * Samples the frame rate on a coroutine and shows it, with running average, minimum and maximum,
 * as an on-screen label. The FPS coroutine started in Start updates the counters, and OnGUI only
 * reads them. With Show off, the component removes itself before any sampling starts.
 */
using UnityEngine;
using System.Collections;

public class FPSCounter : MonoBehaviour {

    private float fps = 0.0f;

    private float sum_fps = 0.0f;

    private float max_fps = 0.0f;
    private float counter = 0;

    private bool is_gogo = false;

    public float frequency = 0.5f;

    public bool Show = true;
    public int TargetFPS = 30;
    private Rect my_rect;

    /// <summary>
    /// Starts high so that the first sample normally replaces it.
    /// </summary>
    private float min_fps = 999;

    private int buttonHeight = 40;
    private int mainWindowWidth;
    private int mainWindowFullWidth;

    public int FramesPerSec { get; protected set; }

    private bool Button(string label)
    {
        return GUILayout.Button(label, new GUILayoutOption[]{
            GUILayout.MinHeight(buttonHeight),
            GUILayout.MaxWidth (mainWindowWidth)
        });
    }

    void Start()
    {
        if (!Show)
        {
            Destroy(this);
            return;

        }
        StartCoroutine("FPS");

        my_rect = new Rect(0, Screen.height - 60, 200, 50);
        mainWindowWidth = Screen.width-90;
        mainWindowFullWidth = Screen.width;

    }

    private IEnumerator FPS() {

        // Sampling begins after two real seconds. Each rate is frames divided by elapsed real
        // time, so 15 frames in 0.5 s gives 30.
        yield return new WaitForSecondsRealtime(2f);
        while (true) {
            int lastFrameCount = Time.frameCount;
            float lastTime = Time.realtimeSinceStartup;
            yield return new WaitForSeconds(frequency);
            float timeSpan = Time.realtimeSinceStartup - lastTime;
            int frameCount = Time.frameCount - lastFrameCount;
            FramesPerSec = Mathf.RoundToInt(frameCount / timeSpan);
            fps = FramesPerSec;
       

            counter++;
            sum_fps += fps;
            if (fps > max_fps) max_fps = fps;
            if (fps < min_fps) min_fps = fps;
            
    }
}

    //Method to display the fps
    void OnGUI() {
        // The average is 0 until the first sample, which avoids dividing by a zero counter.
        GUI.Label(my_rect, "fps2: " + FramesPerSec +  ",  average fps:  " + (counter == 0 ? 0 : sum_fps / counter) + " min fps:  "+ min_fps + " max fps: " + max_fps);

    }
}

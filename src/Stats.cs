/*
 * Fills a debug overlay: device hardware and screen facts once at Start, an average frame rate
 * coloured by threshold, and the managed heap size, each refreshed on its own interval.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;

public class Stats : MonoBehaviour
{
  private float fpsAccum;
  private int fpsFrames;
  private float fpsTimeleft;
  private float memTimeleft;

  public Text fpsInfo;
  public Text memoInfo;
  public Text deviceInfo;

  public float fpsUpdateInterval = 0.5f;
  public float memUpdateInterval = 0.5f;

  protected void Start()
  {
    this.fpsTimeleft = this.fpsUpdateInterval;
    this.memTimeleft = this.memUpdateInterval;
    deviceInfo.text = "CPU: " + SystemInfo.processorType + " (" + SystemInfo.processorCount + " threads)" + "\n" +
      "GPU: " + SystemInfo.graphicsDeviceName + "\n" +
      "Total VRAM: " + SystemInfo.graphicsMemorySize + "MB" + "\n" +
      "Total RAM: " + SystemInfo.systemMemorySize + "MB" + "\n" +
      "Screen DPI: " + Screen.dpi + "\n" +
      "Screen size: " + Screen.width + "x" + Screen.height;
  }

  protected void Update()
  {
    float deltaTime = Time.deltaTime;
    float timeScale = Time.timeScale;

    this.fpsTimeleft -= deltaTime;
    // Instantaneous rates scaled by timeScale are averaged over the interval. For example, frames
    // of 0.02 s and 0.04 s average 37.5 FPS. A paused frame (delta 0) counts as 0 FPS.
    if (deltaTime > 0)
      this.fpsAccum += timeScale / deltaTime;
    ++this.fpsFrames;

    if (fpsTimeleft <= 0.0f)
    {
      // fpsFrames counts every frame, including paused ones, so it is at least 1 here.
      float fps = fpsAccum / fpsFrames;
      fpsInfo.text = fps.ToString("FPS: 0.00");

      // Below 10 FPS the text is red, from 10 to under 30 yellow, and at 30 or more green.
      if (fps < 10)
        fpsInfo.color = Color.red;
      else
        if (fps < 30)
        fpsInfo.color = Color.yellow;
      else
        fpsInfo.color = Color.green;

      this.fpsTimeleft = fpsUpdateInterval;
      this.fpsAccum = 0;
      this.fpsFrames = 0;
    }
  }

  protected void FixedUpdate()
  {
    // Inside FixedUpdate, Time.deltaTime returns the fixed step, so memory refreshes follow
    // physics-step time.
    float deltaTime = Time.deltaTime;

    // Memory
    this.memTimeleft -= deltaTime;

    if (memTimeleft <= 0.0f)
    {
      // Bytes currently allocated on the managed heap, read without forcing a collection; 52428800
      // bytes shows as 50.00 MB.
      var mono = System.GC.GetTotalMemory(false);

      memoInfo.text = "MEM (mono): " + (mono / 1024.0f / 1024.0f).ToString("0.00") + " MB";

      this.memTimeleft = memUpdateInterval;
    }
  }
}

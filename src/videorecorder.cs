/*
 * Saves every frame as a numbered PNG while capture is on. Each start picks the first folder name
 * that does not exist yet: capture, then capture1, capture2 and so on. It also fixes the capture
 * frame rate at 25, so game time advances by 1/25 second per saved frame whatever the rendering
 * speed. The web player is left out, and file names use Time.frameCount padded to six digits.
 */
using Boo.Lang.Runtime;
using System;
using UnityEngine;

[Serializable]
public class videorecorder : UnityEngine.MonoBehaviour
{
	private Rect _Record = new Rect((float)10, (float)280, (float)100, (float)20);

	private string folder;

	public int frame;

	public bool capture;

	private string realFolder;


	public virtual void Awake()
	{
		// Replaces the rectangle set in the field initializer.
		_Record = new Rect((float)10, (float)10, (float)100, (float)20);
		folder = RuntimeServices.op_Addition(Application.persistentDataPath, "/capture");
	}

	public virtual void startStopCapture()
	{
		if (!Application.isWebPlayer)
		{
			if (!capture)
			{
				Time.captureFramerate = 25;
				realFolder = folder;
				int suffix = 1;
				while (System.IO.Directory.Exists(realFolder))
				{
					realFolder = RuntimeServices.op_Addition(folder, suffix);
					suffix++;
				}
				System.IO.Directory.CreateDirectory(realFolder);
			}
			else
			{
				Time.captureFramerate = 0;
			}
			capture = !capture;
		}
	}

	public virtual void Update()
	{
		if (capture && !Application.isWebPlayer)
		{
			string filename = string.Format("{0}/capture{1:D06}.png", realFolder, Time.frameCount);
			Application.CaptureScreenshot(filename);
		}
	}
}

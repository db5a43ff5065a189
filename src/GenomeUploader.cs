/*
 * Loads a local text file through Unity's WWW and logs its contents, then starts a second
 * coroutine. That coroutine waits for the end of the frame and posts a form with fixed fitness,
 * description and genome fields to another local URL. It then prints either the request error or a
 * completion message. Update and Main do nothing.
 */
using UnityEngine;
using System.Collections;
[System.Serializable]
public class GenomeUploader : MonoBehaviour
{
    public virtual IEnumerator Start()
    {
        string url = "file://localhost/Users/jdoe/genecreatures/Assets/default.txt";
        WWW www = new WWW(url);
        // Yielding the WWW suspends the coroutine until the download completes, so the text is
        // available when logged.
        yield return www;
        Debug.Log(www.text);
        StartCoroutine_Auto(UploadGenome());
    }

    public virtual IEnumerator UploadGenome()
    {
        yield return new WaitForEndOfFrame();
        string crunchURL = "file://localhost/Users/jdoe/genecreatures/Assets/default.pl";
        float fitness = 0.1f;
        string description = "onefoot"; //right now, there is one foot
        string genstring = "123456";
        WWWForm form = new WWWForm();
        form.AddField("fitness", fitness.ToString());
        form.AddField("description", description);
        form.AddField("genome", genstring);
        WWW w = new WWW(crunchURL, form);
        yield return w;
        Debug.Log(form.headers);
        Debug.Log(form.data);
        // A null error means the post finished without a reported failure.
        if (w.error != null)
        {
            print(w.error);
        }
        else
        {
            print("Finished Uploading Genome");
        }
    }

    public virtual void Update()
    {
    }

    public virtual void Main()
    {
    }
}

using System.Collections;
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using UnityEngine.UI;

public class SharingSystem : MonoBehaviour
{
    private byte[] imageBytes;
    private string txtToShare;
    private string imagePath;
    private bool saveImage;

    /// <summary>
    /// Opens Android's share chooser with plain text. The store link is appended straight after the
    /// message, so any separating space must be part of shareMessage.
    /// </summary>
    public void Share(string shareMessage)
    {
        //create the android share intent
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        // setType and putExtra return the Intent itself, which is why they are called with an
        // AndroidJavaObject return type.
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "text/plain");

        // add data to the intent, the receiving app will decide what to do with it.
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), shareMessage +"https://play.google.com/store/apps/details?id=com.BelvonoGames.ReCharge");

        // get the current Unity activity
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

        // launch the intent chooser
        AndroidJavaObject jChooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share Via");
        currentActivity.Call("startActivity", jChooser);

    }

    /// <summary>
    /// Renders a screenshot on a coroutine, then shares it together with the text.
    /// </summary>
    public void ShareImageWithText(string shareMessage)
    {
        // store the message for later on after the image renders
        txtToShare = shareMessage;

        // start the image rendering process
        StartCoroutine(renderImage());
    }

    private IEnumerator renderImage()
    {
        // yield for the end of the frame or you get errors
        yield return new WaitForEndOfFrame();

        // create a new square 2d texture based on the current screen height
        Texture2D tex = new Texture2D(Screen.height, Screen.height);

        // read the centred square of screen pix values into the texture

        int diff = (Screen.width - Screen.height) / 2;
        // ReadPixels reads the current render target, so it has to run after WaitForEndOfFrame.
        tex.ReadPixels(new Rect(diff, 0, Screen.height, Screen.height), 0, 0);

        // encode the texture as a png
        imageBytes = tex.EncodeToPNG();
        Destroy(tex);

        // create the path to the place to store the saved screenshot
        imagePath = Application.persistentDataPath + "/ShareImage.png";

        // write the bytes of the screenshot to a png file

        File.WriteAllBytes(imagePath, imageBytes);

        // start the share img process
        SendShareImage();
    }

    private void SendShareImage()
    {
        //create an Android share intent
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        // A wildcard type lets apps taking either text or images appear in the chooser.
        intentObject.Call<AndroidJavaObject>("setType", "*/*");

        // add data to the intent, the receiving app will decide what to do with it.
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), txtToShare);

        // Set the image path and add it to the intent
        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject uriObject = new AndroidJavaObject("java.io.File", imagePath);
        AndroidJavaObject uriObject2 = uriClass.CallStatic<AndroidJavaObject>("fromFile", uriObject);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject2);

        // Instantiate the activity and set the context
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

        // launch the share intent
        AndroidJavaObject jChooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share Via");
        currentActivity.Call("startActivity", jChooser);
    }

}

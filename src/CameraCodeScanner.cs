/*
 * Reads frames from the device camera (WebCamTexture) while scanning and decodes QR codes in them
 * with ZXing.Net; each code found is raised through the static ScannedQRCode event.
 */
using UnityEngine;
using ZXing;

public class CameraCodeScanner : MonoBehaviour
{
    public delegate void ScannedQRCodeDelegate(string code);
    public static event ScannedQRCodeDelegate ScannedQRCode;

    private WebCamTexture camTexture;
    private BarcodeReaderGeneric reader;

    public void StartScanning()
    {
        if (camTexture == null)
        {
            camTexture = new WebCamTexture();
            reader = new BarcodeReaderGeneric();
            reader.Options.PossibleFormats = new BarcodeFormat[] { BarcodeFormat.QR_CODE };
            reader.Options.TryHarder = true;
        }
        camTexture.Play();
    }

    public void StopScanning()
    {
        if (camTexture != null)
        {
            camTexture.Stop();
        }
    }

    void Update()
    {
        if (camTexture == null || !camTexture.isPlaying || !camTexture.didUpdateThisFrame)
        {
            return;
        }
        int w = camTexture.width, h = camTexture.height;
        Color32[] pixels = camTexture.GetPixels32();
        // The camera gives the bottom row first; the decoder reads rows from the top.
        byte[] rgba = new byte[w * h * 4];
        for (int y = 0; y < h; y++)
        {
            for (int x = 0; x < w; x++)
            {
                Color32 c = pixels[(h - 1 - y) * w + x];
                int i = (y * w + x) * 4;
                rgba[i] = c.r;
                rgba[i + 1] = c.g;
                rgba[i + 2] = c.b;
                rgba[i + 3] = c.a;
            }
        }
        Result result = reader.Decode(rgba, w, h, RGBLuminanceSource.BitmapFormat.RGBA32);
        if (result != null && ScannedQRCode != null)
        {
            ScannedQRCode(result.Text);
        }
    }

    void OnDestroy()
    {
        StopScanning();
    }
}

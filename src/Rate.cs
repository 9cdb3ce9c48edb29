using UnityEngine;

public class Rate : MonoBehaviour
{
    public string AndroidPackageName;
    public string AppleId;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OpenMarketUrl()
    {
        // The market scheme opens the store listing for the package on Android.
        Application.OpenURL("market://details?id=" + AndroidPackageName);
    }
}

using UnityEngine;

public class OpenUrl : MonoBehaviour
{
    public string Url;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Open()
    {
        // Hands Url to the system, which opens it with the default handler.
        Application.OpenURL(Url);
    }
}

using UnityEngine;

public class DirtyWordsRuntimeTester : MonoBehaviour
{
    // Start is called before the first frame update
    async void Start()
    {
        DirtyWordsService service = new DirtyWordsService();

        // Posts one fixed sample word as a UTF-8 body to the URL the service builds.
        service.PostForm((System.Net.HttpWebRequest)System.Net.WebRequest.Create(service.BuildURL().ToString()),"Agent","application / json; charset = utf - 8" , System.Text.Encoding.UTF8.GetBytes("Fuck"));
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}

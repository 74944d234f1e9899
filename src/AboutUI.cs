/*
 * Shows the company name and two text documents fetched over the web for the company that
 * UnityCallSDK reports. Start turns that name into a CompanyName member with GYManager.GetName and
 * passes it to Load. Load starts one GetPhotos download for each document. Each finished download
 * writes its text into xy or zc and then starts ChangeSize, which resizes the two container rects
 * to fit. OnEnable fills the name label on its own, apart from the downloads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AboutUI : MonoBehaviour
{
    /// <summary>
    /// Ends with a slash, because Load appends the company folder straight after it.
    /// </summary>
    private const string documents_url = "https://downloads.example/apk/raw/";

    /// <summary>
    /// Set once in Start. It picks the folder that both documents are fetched from.
    /// </summary>
    CompanyName company;

    public Text companyName;
    public Text zc;
    public Text xy;

    public RectTransform _xyRect;
    public RectTransform _zcRect;

    public enum CompanyName {
        None,
        cchl,
        ccsk,
        hs,
        jfh,
        lyt,
        sns,
        szlh,
        yly,
        zjld,
        zyhl,
        zytd,
    }

    void Start () {
        // Only a non-null name is passed on, since GetName calls Contains on it.
        if (UnityCallSDK.Instance.companyName!=null)
        {
            company = GYManager.GetName(UnityCallSDK.Instance.companyName);
            Debug.Log("companyName========" + company.ToString());

            // The enum's ToString gives the member name, so a cchl match loads from the base
            // address plus "cchl". A name that matches nothing loads from a folder called "None".
            Load(DocumentsUrl, company.ToString());
        }
    }

    /// <summary>
    /// GAME_DOCS_URL, when set, takes the place of the fixed address the texts are fetched from.
    /// </summary>
    private static string DocumentsUrl
    {
        get
        {
            string url = System.Environment.GetEnvironmentVariable("GAME_DOCS_URL");
            // Trailing slashes are trimmed and exactly one is added back, so "a/b//" and "a/b"
            // both become "a/b/".
            return string.IsNullOrEmpty(url) ? documents_url : url.TrimEnd('/') + "/";
        }
    }

    // Update is called once per frame
    void Update () {
		
	}
    private void OnEnable()
    {
        // The label shows a fixed prefix followed by the raw name from the SDK, not the mapped
        // enum member.
        if (UnityCallSDK.Instance.companyName!=string.Empty)
        {
            companyName.text = "公司名称：" + UnityCallSDK.Instance.companyName;
        }
    }

    public void Load(string path, string companyName)
    {
        // There is no separator between the base and the company, so the base must already end
        // with "/".
        string psth = path + companyName;
        // The two downloads run side by side, and either one may finish first.
        StartCoroutine(GetPhotos(psth, "yhxy"));
        StartCoroutine(GetPhotos(psth, "yszc"));
    }

    public IEnumerator GetPhotos(string path, string fileName)
    {
        // For example, base + "cchl" with "yhxy" gives base + "cchl/yhxy.txt".
        string info = path + "/" + fileName + ".txt";
        Debug.Log("info==" + info);

        WWW w = new WWW(info);
        yield return w;
        if (w.isDone)
        {
            info = w.text;
            // Only the two names passed by Load are handled; any other file name downloads but
            // changes no text.
            switch (fileName)
            {
                case "yhxy":
                    xy.text = w.text;
                    break;
                case "yszc":
                    zc.text = w.text;
                    break;
            }
            // Runs after each download, so the sizes are refreshed once per finished document.
            StartCoroutine(ChangeSize());
        }
    }

    IEnumerator ChangeSize()
    {
        // Waits until the end of the frame before reading the height of each text rect.
        yield return new WaitForEndOfFrame();

        var xyRect = xy.GetComponent<RectTransform>();
        // Keeps the container width and sets its height to the text height plus 20, so a text 480
        // high gives a container 500 high.
        _xyRect.sizeDelta = new Vector2(_xyRect.sizeDelta.x, xyRect.sizeDelta.y + 20);

        var zcRect = zc.GetComponent<RectTransform>();
        _zcRect.sizeDelta = new Vector2(_zcRect.sizeDelta.x, zcRect.sizeDelta.y + 20);
    }


    public static class GYManager
    {        

        /// <summary>
        /// Tests eleven fixed substrings in order, and the first match wins. A name containing two
        /// of them maps to whichever comes first. If none matches, the result is None.
        /// </summary>
        public static CompanyName GetName(string companyName)
        {
            if (companyName.Contains("璀璨互联"))
            {
                return CompanyName.cchl;
            }
            else if (companyName.Contains("璀璨时空"))
            {
                return CompanyName.ccsk;
            }
            else if (companyName.Contains("瀚索软件"))
            {
                return CompanyName.hs;
            }
            else if (companyName.Contains("金凤凰"))
            {
                return CompanyName.jfh;
            }
            else if (companyName.Contains("灵运通"))
            {
                return CompanyName.lyt;
            }
            else if (companyName.Contains("赛诺斯"))
            {
                return CompanyName.sns;
            }
            else if (companyName.Contains("塞卓联合"))
            {
                return CompanyName.szlh;
            }
            else if (companyName.Contains("跃乐游"))
            {
                return CompanyName.yly;
            }
            else if (companyName.Contains("指尖灵动"))
            {
                return CompanyName.zjld;
            }
            else if (companyName.Contains("掌娱互联"))
            {
                return CompanyName.zyhl;
            }
            else if (companyName.Contains("指娱天地"))
            {
                return CompanyName.zytd;
            }

            return CompanyName.None;
        }
    }
}

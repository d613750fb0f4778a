/*
 * Opens store pages for this app. The rating page uses the bundle identifier read in Awake, and
 * the publisher search uses a name chosen from the bundle's first 15 characters.
 */
using UnityEngine;

public class URLButton : MonoBehaviour
{
    private string bundle;
    private string companyName;

    void Awake()
    {
       bundle = Application.bundleIdentifier;
    }

    void SetCompanyName()
    {
        // Identifiers shorter than 15 characters are compared whole. With no matching prefix,
        // companyName stays null and the search query ends empty after "pub:".
        switch (bundle.Length >= 15 ? bundle.Substring(0, 15) : bundle)
        {
            case "com.gamemaveric":
                companyName = "Example+Publisher+One";
                break;
            case "com.wildanimals":
                companyName = "Example+Publisher+Two";
                break;
            case "com.blockygames":
                companyName = "Example+Publisher+Three";
                break;
            case "com.games3dhere":
                companyName = "Example+Publisher+Four";
                break;
            case "com.jackpotgame":
                companyName = "Example+Publisher+Five";
               break;
            case "com.simulatorsw":
                companyName = "Example+Publisher+Six";
                break;
            case "com.animalsimul":
                companyName = "Example+Publisher+Seven";
                break;
        }
    }

    /// <summary>
    /// Resolves the name on each click and then opens the store search; the log appears only in
    /// development builds.
    /// </summary>
    public void FreeGamesBtn()
    {        
        SetCompanyName();
        if (Debug.isDebugBuild)
        Debug.Log(companyName);
                   
        Application.OpenURL(
                        "market://search?q=pub:" + companyName);
    }

    /// <summary>
    /// The raw bundle identifier serves as the store details id.
    /// </summary>
    public void RateUs()       
    {    
        if (Debug.isDebugBuild)
        Debug.Log(bundle);   
        
        Application.OpenURL(
                        "market://details?id=" + bundle);
    }
}

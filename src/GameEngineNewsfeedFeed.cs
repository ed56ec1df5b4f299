using UnityEngine;

/// <summary>
/// One newsfeed campaign: its images for both orientations, the link it opens and the address
/// pinged when it is clicked. The asset's name is the campaign's name.
/// </summary>
public class GameEngineNewsfeedFeed : ScriptableObject
{
    public Texture2D imageTexturePortrait;
    public Texture2D imageTextureLandscape;
    public string linkUrl;
    public string linkAnalyticsUrl;
}

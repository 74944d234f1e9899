/*
 * Shows an on-screen marker for the daily-challenge ghost. OnEnable fills in the other player's
 * name and picture or hides the marker, SetGhostTarget hands the ghost's transform to a
 * GUIObjectFollower, and Update refreshes the distance label and the direction arrows from that
 * follower's clamp direction. Both refreshes are cached, so text and arrow objects change only
 * when the rounded distance or the direction changes. Update does nothing until a non-null ghost
 * and follower are set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TSGUI;



public class GhostIndicator : MonoBehaviour
{
    [SerializeField]
    private TSEffectsGroup fadeInEffect;
    
    [SerializeField]
    private TSEffectsGroup fadeOutEffect;

    [SerializeField]
    private Text distanceText;

    [SerializeField]
    private Text playernameText;

    [SerializeField]
    private Image avatarImage;

    [SerializeField]
    private GameObject noFacebookParentGameObject;

    [SerializeField]
    private GUIObjectFollower objectFollowerScript;

    /// <summary>
    /// Arrow objects for one clamp direction; when several entries share a direction, only the
    /// first is activated.
    /// </summary>
    [System.Serializable]
    private class DirectionGameObjectPair
    {
        public Direction Direction;
        public List<GameObject> Gameobjects = new List<GameObject>();
    }
    
    [SerializeField] private List<DirectionGameObjectPair> arrows = new List<DirectionGameObjectPair>();

    private GhostPlayer ghost;
    /// <summary>
    /// Starts at the enum's default value, so a first clamp direction equal to that default causes
    /// no arrow refresh.
    /// </summary>
    private Direction lastSetDirection;
    
    /// <summary>
    /// Cached rounded distance, so the label string is rebuilt only when the value changes.
    /// </summary>
    private int previousDistance = -1;
    
    public void ShowIndicator()
    {
        if (fadeInEffect != null)
        {
            fadeInEffect.Play(true);
        }
    }

    public void HideIndicator()
    {
        if (fadeOutEffect != null)
        {
            fadeOutEffect.Play(true);
        }
    }
    
    void OnEnable ()
    {
        string playerName = string.Empty;
        Sprite facebookImage = null;

        var gameMode = Singleton<GameController>.Instance.GameMode;

        // Normal mode clears the target and hides the indicator; the daily modes use the current
        // other player, or hide when there is none. Any other mode leaves the indicator active
        // with no image and the generic name.
        switch ( gameMode )
        {
            case GameMode.Normal:
                SetGhostTarget(null);
                this.gameObject.SetActive(false);
                break;
            case GameMode.DailyChallenge:
            case GameMode.DailyScoreChallenge:
            {
                var otherPlayer = Singleton<DailyChallengeController>.Instance.CurrentOtherPlayer;
                if ( otherPlayer == null )
                {
                    SetGhostTarget(null);
                    this.gameObject.SetActive(false);
                }
                else
                {
                    // The picture is used only when the player's id field is non-empty and a
                    // texture is loaded; the sprite covers the whole texture with its pivot at the
                    // bottom-left corner.
                    if ( !string.IsNullOrEmpty ( otherPlayer.FacebookId ) )
                    {
                        Texture2D texture = otherPlayer.ProfilePicture;
                        if ( texture != null)
                        {
                            Rect rect = new Rect(0, 0, texture.width, texture.height);
                            facebookImage = Sprite.Create(otherPlayer.ProfilePicture, rect, Vector2.zero);
                        }
                    }
                
                    playerName = otherPlayer.PlayerName;

                    ShowIndicator ();
                }
            }
                break;
        }

        // Runs in every case, even after the indicator was deactivated; an empty name becomes the
        // localized generic ghost name.
        SetPlayerNameAndImage ( playerName, facebookImage );
    }

    /// <summary>
    /// The ghost is stored even when null, which stops Update; the follower is retargeted only for
    /// a non-null ghost.
    /// </summary>
    public void SetGhostTarget ( GhostPlayer ghost)
    {
        this.ghost = ghost;
        
        if (ghost == null )
            return;

        if (objectFollowerScript == null)
            return;
        
        objectFollowerScript.Target = ghost.transform;
    }

    private void SetPlayerNameAndImage ( string playerName, Sprite playerImage )
    {
        if ( playernameText == null )
            return; 
        
        // The placeholder object shows whenever there is no image, and in that case the avatar
        // keeps its previous sprite.
        noFacebookParentGameObject.SetActive( playerImage == null );

        if ( playerImage != null )
        {
            avatarImage.sprite = playerImage;
        }
        
        if (string.IsNullOrEmpty(playerName))
        {
            playerName = TSLocalization.GetTranslation( "generic_ghost_name_txt" );
        }

        playernameText.text = playerName;
    }
    
    void Update ()
    {
        if ( ghost== null || this.objectFollowerScript == null )
            return;
        
        // Distance is the ghost's furthest x minus the player's x, falling back to the indicator's
        // own position when there is no physical player; 152.6 - 100.2 = 52.4 rounds to 52 and
        // shows 52m, and a player ahead of the ghost gives a negative value.
        var playerTransformPos = SingleSceneSingleton<LevelManager>.Instance.PhysicalPlayer != null ? SingleSceneSingleton<LevelManager>.Instance.PhysicalPlayer.transform.position : this.transform.position;
        var furthestDistance = Mathf.RoundToInt(ghost.FurthestDistance - playerTransformPos.x);
        
        if (previousDistance != furthestDistance)
        {
            this.distanceText.text = furthestDistance + "m";
            previousDistance = furthestDistance;
        }

        if ( this.objectFollowerScript != null )
        {
            Direction clampDirection = this.objectFollowerScript.ClampDirection;

            // Arrows are refreshed only when the clamp direction changes. Direction.None hides the
            // distance text; all arrow objects are then switched off and those of the first
            // matching entry switched on.
            if (lastSetDirection == clampDirection)
                return;

            lastSetDirection = clampDirection;
            
            if ( this.distanceText != null )
                this.distanceText.gameObject.SetActive(clampDirection != Direction.None);

            for ( int i = 0; i < arrows.Count; i++ )
            {
                var pair = arrows [ i ];
                if (pair == null)
                    continue;

                for ( int k = 0; k < pair.Gameobjects.Count; k++ )
                {
                    var gameobject = pair.Gameobjects[k];
                    if ( gameobject == null )
                        continue;
                    
                    gameobject.SetActive(false);
                }
            }

            for (int i = 0; i < arrows.Count; i++)
            {
                DirectionGameObjectPair pair = arrows[i];
                if (pair == null)
                    continue;

                if (pair.Direction != clampDirection)
                    continue;

                for ( int k = 0; k < pair.Gameobjects.Count; k++ )
                {
                    var gameobject = pair.Gameobjects[k];
                    if ( gameobject == null )
                        continue;
                    
                    gameobject.SetActive(true);
                }

                break;
            }
        }
    }
}

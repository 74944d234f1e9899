using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ImageNumberTimer : MonoBehaviour
{
    [Serializable]
    public class SpriteNumber
    {
        public Sprite sprite;
        public float layoutWidth;
        public int number;
    }

    [SerializeField]
    private SpriteNumber quoteSprite;
    [SerializeField]
    private SpriteNumber dotSprite;
    [SerializeField]
    private SpriteNumber[] spriteNumbers;

    [Header ( "Timer images" )]
    [SerializeField]
    private NumberImage negativeImage;
    [SerializeField]
    private NumberImage timerMillisecond;
    [SerializeField]
    private NumberImage timerMillisecondTenth;
    [SerializeField]
    private NumberImage timerSecond;
    [SerializeField]
    private NumberImage timerSecondTenth;
    [SerializeField]
    private NumberImage timerMinute;
    [SerializeField]
    private NumberImage timerMinuteTenth;
    [Header ( "Timer images ( Quotes & Dots )" )]
    [SerializeField]
    private NumberImage quoteImage;
    [SerializeField]
    private NumberImage dotImage;
    [SerializeField]
    private NumberImage[] timerImages;

    private Dictionary<int, SpriteNumber> cachedSpriteNumbers = new Dictionary<int, SpriteNumber> ( );

    private void Awake ( )
    {
        if ( quoteImage != null && quoteSprite != null )
        {
            quoteImage.SetSpriteNumber ( quoteSprite );
        }
        if ( dotImage != null && dotSprite != null )
        {
            dotImage.SetSpriteNumber ( dotSprite );
        }
    }

    private SpriteNumber GetSpriteNumber ( int number )
    {
        SpriteNumber foundSpriteNumber = null;
        if ( !cachedSpriteNumbers.TryGetValue ( number, out foundSpriteNumber ) )
        {
            for ( int i = 0; i < spriteNumbers.Length; i++ )
            {
                SpriteNumber spriteNumber = spriteNumbers[i];
                if ( spriteNumber != null && spriteNumber.number == number )
                {
                    foundSpriteNumber = spriteNumber;
                    cachedSpriteNumbers.Add ( number, spriteNumber );
                    break;
                }
            }
        }
        return foundSpriteNumber;
    }

    public void SetToTime ( float timeInSeconds )
    {
        if ( negativeImage != null )
        {
            negativeImage.gameObject.SetActive ( timeInSeconds < 0f );
        }

        if ( timeInSeconds < 0f )
        {
            timeInSeconds = -timeInSeconds; // reverse to positive
        }

        int minutes = ( int ) timeInSeconds / 60;
        int seconds = ( int ) timeInSeconds % 60;

        int hundreths = ( int ) ( timeInSeconds * 100f ) % 100;
        if ( hundreths < 0 )
        {
            hundreths = 0;
        }

        int minute1 = minutes / 10;
        int minute0 = minutes % 10;
        int second1 = seconds / 10;
        int second0 = seconds % 10;
        int hundreth1 = hundreths / 10;
        int hundreth0 = hundreths % 10;

        if ( timerMinuteTenth != null )
        {
            timerMinuteTenth.SetSpriteNumber ( GetSpriteNumber ( minute1 ) );
        }

        if ( timerMinute != null )
        {
            timerMinute.SetSpriteNumber ( GetSpriteNumber ( minute0 ) );
        }

        if ( timerSecondTenth != null )
        {
            timerSecondTenth.SetSpriteNumber ( GetSpriteNumber ( second1 ) );
        }

        if ( timerSecond != null )
        {
            timerSecond.SetSpriteNumber ( GetSpriteNumber ( second0 ) );
        }

        if ( timerMillisecondTenth != null )
        {
            timerMillisecondTenth.SetSpriteNumber ( GetSpriteNumber ( hundreth1 ) );
        }

        if ( timerMillisecond != null )
        {
            timerMillisecond.SetSpriteNumber ( GetSpriteNumber ( hundreth0 ) );
        }

        RecalculateBounds ( );
    }

    public void RecalculateBounds ( )
    {
        if ( timerImages == null )
        {
            return;
        }

        Vector3 offsetPosition = Vector3.zero;
        for ( int i = 0; i < timerImages.Length; i++ )
        {
            NumberImage image = timerImages[i];
            image.rectTransform.anchoredPosition = offsetPosition;
            offsetPosition.x += image.GetLayoutWidth ( );
        }
    }
}

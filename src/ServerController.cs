/*
 * Loads the game's remote configuration in three stages (admin flags and banner ads, gameplay and
 * store data, and promotions) and copies the parsed values into the shared GlobalVars.Instance
 * singleton. Each stage starts with a public Get* method that sets GlobalVars.Instance.IsLoading
 * and starts a download coroutine; the coroutine parses either the downloaded text or the JSON
 * already held in this object, then moves IsLoading to the matching finished state. The embedded
 * JSON strings are the fallback content whenever a download fails. The admin stage creates
 * AmazonSkus and supplies the promo version and file name, so it has to finish before the data and
 * promo stages use them. Banner images and promo images are then fetched by separate coroutines
 * that bump shared download counters as each one finishes.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class ServerController : MonoBehaviour
{

	/// <summary>
	/// Static, so it is shared by every instance across scene loads; the first instance to wake
	/// sets it and every later one destroys itself in Awake.
	/// </summary>
	private static bool created = false;
	/// <summary>
	/// Handle of the most recently started loading coroutine; each Get* call overwrites it with the
	/// new coroutine.
	/// </summary>
	Coroutine Loading;

    /// <summary>
    /// Fallback admin JSON, parsed as is when the admin download fails. parseAdminJSON reads only
    /// the first element of Features and of Ads, and reads the cross banners from BannersCrossV2
    /// with a count from BannersCrossToShowV2, so those keys must exist and each banner array needs
    /// at least as many entries as its count. A successful download replaces this text.
    /// </summary>
    private string jsonAdmin = @"{ 
    ""AdminFileVersion"": ""1"",
    ""Features"": [
    {
        ""ServerMaintenance"": ""off"",
        ""Sales"": ""on"",
	""PromoVersion"": ""54"",
	""PromoFileName"": ""promo1.txt"",
	""PromoFileName2"": ""promo5.txt"",
        ""ForcedUpdate"": [
		{
            ""Flag"": ""on"",
            ""Data"": ""1110023""
        }
		],
        ""DataAccess"": [
		{
            ""Flag"": ""on"",
            ""Data"": ""http://content.example/android/datafiles/amazon/rally/""
		}
    	],
        ""Ads"": [
		{
            ""Flag"": ""on"",
""BannersToShow"": ""4"",
""BannersCrossToShow"": ""4"",
""BannersCrossToShowV2"": ""5"",
""BannersCrossStart"": ""6"",
""BannersCrossEvery"": ""4"",
""BannersCrossCarAd"": ""2"", 
            ""Banners"": [
	    {
                ""id"": ""4"",
                ""bannerurl"": ""https://www.amazon.com/gp/mas/dl/android?p=com.gamecomobile.twisterroad"",
                ""bannerTVurl"": ""https://www.amazon.com/gp/mas/dl/android?p=com.gamecomobile.twisterroad"",
                ""imageurl"": ""http://content.example/android/adfiles/amazon/adtwister.jpg"",
		""action"": ""banner""
            },
	    {
                ""id"": ""4"",
                ""bannerurl"": ""https://www.amazon.com/gp/mas/dl/android?p=com.gamecomobile.mermaidpop"",
                ""bannerTVurl"": ""https://www.amazon.com/gp/mas/dl/android?p=com.gamecomobile.mermaidpop"",
                ""imageurl"": ""http://content.example/android/adfiles/amazon/adpop.jpg"",
		""action"": ""banner""
            },
	    {
                ""id"": ""4"",
                ""bannerurl"": ""https://www.amazon.com/gp/mas/dl/android?p=com.gamecomobile.switchyroad"",
                ""bannerTVurl"": ""https://www.amazon.com/gp/mas/dl/android?p=com.gamecomobile.switchyroad"",
                ""imageurl"": ""http://content.example/android/adfiles/amazon/adswitchy.png"",
		""action"": ""banner""
            },
			{
                ""id"": ""2"",
                ""bannerurl"": ""https://www.amazon.com/gp/mas/dl/android?p=com.gamecomobile.wokrabbitamzfiretv"",
                ""bannerTVurl"": ""https://www.amazon.com/gp/mas/dl/android?p=com.gamecomobile.wokrabbitamzfiretv"",
                ""imageurl"": ""http://content.example/android/adfiles/amazon/adwok.png"",
		""action"": ""banner""
            }
            ],
		""BannersCrossV2"":[
		{
                ""id"": ""4"",
                ""bannerurl"": ""https://www.amazon.com/gp/mas/dl/android?p=com.gamecomobile.mermaidpop"",
                ""bannerTVurl"": ""https://www.amazon.com/gp/mas/dl/android?p=com.gamecomobile.mermaidpop"",
                ""imageurl"": ""http://content.example/android/adfiles/amazon/adpop.jpg"",
		""action"": ""banner""
            },
		{
                ""id"": ""4"",
                ""bannerurl"": ""https://www.amazon.com/gp/mas/dl/android?p=com.gamecomobile.pandajump"",
                ""bannerTVurl"": ""https://www.amazon.com/gp/mas/dl/android?p=com.gamecomobile.pandajump"",
                ""imageurl"": ""http://content.example/android/adfiles/amazon/adpanda.png"",
		""action"": ""banner""
            },
	    {
                ""id"": ""2"",
                ""bannerurl"": ""https://www.amazon.com/gp/mas/dl/android?p=com.gamecomobile.wokrabbitamzfiretv"",
                ""bannerTVurl"": ""https://www.amazon.com/gp/mas/dl/android?p=com.gamecomobile.wokrabbitamzfiretv"",
                ""imageurl"": ""http://content.example/android/adfiles/amazon/adwok.png"",
		""action"": ""banner""
            },
	    {
                ""id"": ""4"",
                ""bannerurl"": ""https://www.amazon.com/gp/mas/dl/android?p=com.gamecomobile.switchyroad"",
                ""bannerTVurl"": ""https://www.amazon.com/gp/mas/dl/android?p=com.gamecomobile.switchyroad"",
                ""imageurl"": ""http://content.example/android/adfiles/amazon/adswitchy.png"",
		""action"": ""banner""
            },
	    {
                ""id"": ""4"",
                ""bannerurl"": ""https://www.amazon.com/gp/mas/dl/android?p=com.gamecomobile.slotsoftheseasons"",
                ""bannerTVurl"": ""https://www.amazon.com/gp/mas/dl/android?p=com.gamecomobile.slotsoftheseasons"",
                ""imageurl"": ""http://content.example/android/adfiles/amazon/adsos.png"",
		""action"": ""banner""
            }			
		],
		""BannersCross"":[
		{
			""id"": ""0"",
                ""bannerurl"": ""https://www.amazon.com/gp/mas/dl/android?p=com.gamecomobile.wokrabbitamzfiretv"",
                ""bannerTVurl"": ""https://www.amazon.com/gp/mas/dl/android?p=com.gamecomobile.wokrabbitamzfiretv"",
                ""imageurl"": ""http://content.example/android/adfiles/amazon/rally/rallycarbanner.png"",
		""action"": ""charstore"" 
		},
		{
			""id"": ""1"",
                ""bannerurl"": ""https://www.amazon.com/gp/mas/dl/android?p=com.gamecomobile.switchyroad"",
                ""bannerTVurl"": ""https://www.amazon.com/gp/mas/dl/android?p=com.gamecomobile.switchyroad"",
                ""imageurl"": ""http://content.example/android/adfiles/amazon/corner/switchybanner.png"",
		""action"": ""banner""
		},
		{
			""id"": ""2"",
                ""bannerurl"": ""https://www.amazon.com/gp/mas/dl/android?p=com.gamecomobile.wokrabbitamzfiretv"",
                ""bannerTVurl"": ""https://www.amazon.com/gp/mas/dl/android?p=com.gamecomobile.wokrabbitamzfiretv"",
                ""imageurl"": ""http://content.example/android/adfiles/amazon/corner/wokbanner.png"",
		""action"": ""banner""
		},
		{
			""id"": ""3"",
                ""bannerurl"": ""https://www.amazon.com/gp/mas/dl/android?p=com.gamecomobile.pandajump"",
                ""bannerTVurl"": ""https://www.amazon.com/gp/mas/dl/android?p=com.gamecomobile.pandajump"",
                ""imageurl"": ""http://content.example/android/adfiles/amazon/corner/pandabanner.png"",
		""action"": ""banner""
		},
		{
			""id"": ""4"",
                ""bannerurl"": ""https://www.amazon.com/gp/mas/dl/android?p=com.gamecomobile.slotsoftheseasons"",
                ""bannerTVurl"": ""https://www.amazon.com/gp/mas/dl/android?p=com.gamecomobile.slotsoftheseasons"",
                ""imageurl"": ""http://content.example/android/adfiles/amazon/corner/sosbanner.png"",
		""action"": ""banner""
		} 
		]
		}
        ]
 
    }
    ]
} ";


    /// <summary>
    /// Fallback promo JSON, used when no promo file has been saved to the persistent data path.
    /// Promos supplies the in-game promo list and OOLPromos a second list; the first Promos entry
    /// also supplies the global PromoStart and PromoEvery values.
    /// </summary>
    private string jsonPromo = @"{
""Promos"":[
{
	""PromoOn"": ""0"", 
	""PromoStart"": ""4"",
	""PromoEvery"": ""4"",
	""PromoImageURL"": ""http://content.example/android/adfiles/amazon/rally/rallyroadunlock.png"",
	""PromoAction"": ""Unlock"",
	""PromoClickURL"": """",
	""PromoButtonText"": ""Buy Now!"",
	""PromoAmount"": ""2500"", 
	""PromoSKU"": ""rallyroadunlock04"",
	""PromoPrice"": ""$4.99"",
	""PromoButtonX"": ""0"",
	""PromoButtonY"": ""-330"",
	""PromoButtonWidth"": ""548"",
	""PromoButtonHeight"": ""200""
},
{ 
	""PromoOn"": ""0"", 
	""PromoStart"": ""8"",
	""PromoEvery"": ""5"",
	""PromoImageURL"": ""http://content.example/android/adfiles/amazon/rally/rallyroad20181207.png"",
	""PromoAction"": ""BuyTries"",
	""PromoClickURL"": """",
	""PromoButtonText"": ""Buy Now!"",
	""PromoAmount"": ""75"",
	""PromoSKU"": ""rallyroadtriesdeal01"",
	""PromoPrice"": ""$1.99"",
	""PromoButtonX"": ""0"",
	""PromoButtonY"": ""-300"",
	""PromoButtonWidth"": ""548"",
	""PromoButtonHeight"": ""200""
},
{
	""PromoOn"": ""0"", 
	""PromoStart"": ""8"",
	""PromoEvery"": ""5"",
	""PromoImageURL"": ""http://content.example/android/adfiles/amazon/switchyroad/frostycross.png"",
	""PromoAction"": ""Ad"", 
	""PromoClickURL"": ""https://www.amazon.com/gp/mas/dl/android?p=com.gamecomobile.frostyjumptv"",
	""PromoButtonText"": ""Download Now!"",
	""PromoAmount"": ""75"", 
	""PromoSKU"": """",
	""PromoPrice"": ""$1.99"",
	""PromoButtonX"": ""0"",
	""PromoButtonY"": ""-330"",
	""PromoButtonWidth"": ""548"",
	""PromoButtonHeight"": ""200""
}
{
	""PromoOn"": ""0"",
	""PromoStart"": ""8"",
	""PromoEvery"": ""5"",
	""PromoImageURL"": ""http://content.example/android/adfiles/amazon/switchyroad/wokcross.png"",
	""PromoAction"": ""Ad"", 
	""PromoClickURL"": ""https://www.amazon.com/gp/mas/dl/android?p=com.gamecomobile.wokrabbitamzfiretv"",
	""PromoButtonText"": ""Download Now!"",
	""PromoAmount"": ""75"",
	""PromoSKU"": """",
	""PromoPrice"": ""$1.99"",
	""PromoButtonX"": ""0"",
	""PromoButtonY"": ""-330"",
	""PromoButtonWidth"": ""548"",
	""PromoButtonHeight"": ""200""
},
{
	""PromoOn"": ""0"",
	""PromoStart"": ""8"",
	""PromoEvery"": ""5"",
	""PromoImageURL"": ""http://content.example/android/adfiles/amazon/switchyroad/soscross.png"",
	""PromoAction"": ""Ad"", 
	""PromoClickURL"": ""https://www.amazon.com/gp/mas/dl/android?p=com.gamecomobile.slotsoftheseasons"",
	""PromoButtonText"": ""Download Now!"",
	""PromoAmount"": ""75"", 
	""PromoSKU"": """",
	""PromoPrice"": ""$1.99"",
	""PromoButtonX"": ""0"",
	""PromoButtonY"": ""-330"",
	""PromoButtonWidth"": ""548"",
	""PromoButtonHeight"": ""200""
},
{
	""PromoOn"": ""0"",
	""PromoStart"": ""8"",
	""PromoEvery"": ""5"",
	""PromoImageURL"": ""http://content.example/android/adfiles/amazon/switchyroad/switchycross.png"",
	""PromoAction"": ""Ad"", 
	""PromoClickURL"": ""https://www.amazon.com/gp/mas/dl/android?p=com.gamecomobile.switchyroad"",
	""PromoButtonText"": ""Download Now!"",
	""PromoAmount"": ""75"",
	""PromoSKU"": """",
	""PromoPrice"": ""$1.99"",
	""PromoButtonX"": ""0"",
	""PromoButtonY"": ""-330"",
	""PromoButtonWidth"": ""548"",
	""PromoButtonHeight"": ""200""
},
{
	""PromoOn"": ""0"",
	""PromoStart"": ""8"",
	""PromoEvery"": ""5"",
	""PromoImageURL"": ""http://content.example/android/adfiles/amazon/switchyroad/pandacross.png"",
	""PromoAction"": ""Ad"", 
	""PromoClickURL"": ""https://www.amazon.com/gp/mas/dl/android?p=com.gamecomobile.pandajump"",
	""PromoButtonText"": ""Download Now!"",
	""PromoAmount"": ""75"", 
	""PromoSKU"": """",
	""PromoPrice"": ""$1.99"",
	""PromoButtonX"": ""0"",
	""PromoButtonY"": ""-330"",
	""PromoButtonWidth"": ""548"",
	""PromoButtonHeight"": ""200""
}
],
""OOLPromos"":[
{
	""PromoOn"": ""0"", 
	""PromoStart"": ""8"",
	""PromoEvery"": ""5"",
	""PromoImageURL"": ""http://content.example/android/adfiles/amazon/switchyroad/frostycross.png"",
	""PromoAction"": ""Ad"", 
	""PromoClickURL"": ""https://www.amazon.com/gp/mas/dl/android?p=com.gamecomobile.frostyjumptv"",
	""PromoButtonText"": ""Download Now!"",
	""PromoAmount"": ""75"", 
	""PromoSKU"": """",
	""PromoPrice"": ""$1.99"",
	""PromoButtonX"": ""0"",
	""PromoButtonY"": ""-330"",
	""PromoButtonWidth"": ""548"",
	""PromoButtonHeight"": ""200""
}
{
	""PromoOn"": ""0"",
	""PromoStart"": ""8"",
	""PromoEvery"": ""5"",
	""PromoImageURL"": ""http://content.example/android/adfiles/amazon/switchyroad/wokcross.png"",
	""PromoAction"": ""Ad"", 
	""PromoClickURL"": ""https://www.amazon.com/gp/mas/dl/android?p=com.gamecomobile.wokrabbitamzfiretv"",
	""PromoButtonText"": ""Download Now!"",
	""PromoAmount"": ""75"",
	""PromoSKU"": """",
	""PromoPrice"": ""$1.99"",
	""PromoButtonX"": ""0"",
	""PromoButtonY"": ""-330"",
	""PromoButtonWidth"": ""548"",
	""PromoButtonHeight"": ""200""
},
{
	""PromoOn"": ""0"",
	""PromoStart"": ""8"",
	""PromoEvery"": ""5"",
	""PromoImageURL"": ""http://content.example/android/adfiles/amazon/switchyroad/switchycross.png"",
	""PromoAction"": ""Ad"", 
	""PromoClickURL"": ""https://www.amazon.com/gp/mas/dl/android?p=com.gamecomobile.switchyroad"",
	""PromoButtonText"": ""Download Now!"",
	""PromoAmount"": ""75"",
	""PromoSKU"": """",
	""PromoPrice"": ""$1.99"",
	""PromoButtonX"": ""0"",
	""PromoButtonY"": ""-330"",
	""PromoButtonWidth"": ""548"",
	""PromoButtonHeight"": ""200""
},
{
	""PromoOn"": ""0"",
	""PromoStart"": ""8"",
	""PromoEvery"": ""5"",
	""PromoImageURL"": ""http://content.example/android/adfiles/amazon/switchyroad/soscross.png"",
	""PromoAction"": ""Ad"", 
	""PromoClickURL"": ""https://www.amazon.com/gp/mas/dl/android?p=com.gamecomobile.slotsoftheseasons"",
	""PromoButtonText"": ""Download Now!"",
	""PromoAmount"": ""75"",
	""PromoSKU"": """",
	""PromoPrice"": ""$1.99"",
	""PromoButtonX"": ""0"",
	""PromoButtonY"": ""-330"",
	""PromoButtonWidth"": ""548"",
	""PromoButtonHeight"": ""200""
}
]
}";

    /// <summary>
    /// Fallback gameplay and store data, replaced by the downloaded text on success. The Speeds and
    /// CarFrequency arrays are kept in file order as distance thresholds, and the Cars entries are
    /// read by position only, so their index keys are never consulted.
    /// </summary>
    private string jsonData = @"{
    ""googleAnalyticsDebug"": ""off"",
    ""startingLives"": ""5"", 
	""freeLives"": ""5"", 
""freeTries"": ""5"",
	""freeLivesNextDay"": ""1"", 
	""freeLivesMinutes"": ""1440"",
	""MaxLives"": ""5"",
    ""LivesVersion"": ""3"",
	""UnlockSku"": ""rallyroadunlock03"", 
	""UnlockCoins"": ""2500"",
	""TriesSku"": ""rallyroadtries00"",
	""TriesAmount"": ""20"",
	""PriceUnlock"": ""$3.99"",
	""PriceTries"": ""$0.99"",
	""NotificationsDay1"": ""1"",
	""NotificationsDay2"": ""3"",
	""NotificationsDay3"": ""6"",
""AdLives"": ""2"",
""ThanksToPromoFlag"": ""1"",
""CrossOutTries"": ""0"",
""CrossOutPremium"": ""0"",
""ServerSpeed"": ""50"",
""ServerSpeedDisplayPlus"": ""25"",
""ServerCarFreq"": ""0.135"",
""ServerReverseCarFreq"": ""0.016"",
""Coins"":[
{
	""id"": ""1"",
	""amount"": ""1000"",
	""triesAmount"": ""10"",
	""sku"": ""rallyroadcoins02""
},
{
	""id"": ""2"",
	""amount"": ""3000"",
	""triesAmount"": ""20"",
	""sku"": ""rallyroadcoins03""
},
{
	""id"": ""3"",
	""amount"": ""10000"",
	""triesAmount"": ""50"",
	""sku"": ""rallyroadcoins04""
},
{
	""id"": ""4"",
	""amount"": ""25000"",
	""triesAmount"": ""100"",
	""sku"": ""rallyroadcoins05""
}
],
""Speeds"": [
{
	""id"": ""0"",
	""distance"": ""1"",
	""ServerSpeed"": ""35"",
	""MaxSpeed"": ""70""
},
{
	""id"": ""1"",
	""distance"": ""100"",
	""ServerSpeed"": ""35"",
	""MaxSpeed"": ""75""
},
{
	""id"": ""2"",
	""distance"": ""150"",
	""ServerSpeed"": ""37"",
	""MaxSpeed"": ""80""
},
{
	""id"": ""3"",
	""distance"": ""200"",
	""ServerSpeed"": ""39"",
	""MaxSpeed"": ""85""
},
{
	""id"": ""4"",
	""distance"": ""250"",
	""ServerSpeed"": ""41"",
	""MaxSpeed"": ""90""
},
{
	""id"": ""5"",
	""distance"": ""300"",
	""ServerSpeed"": ""43"",
	""MaxSpeed"": ""95""
},
{
	""id"": ""6"",
	""distance"": ""350"",
	""ServerSpeed"": ""45"",
	""MaxSpeed"": ""100""
},
{
	""id"": ""7"",
	""distance"": ""400"",
	""ServerSpeed"": ""47"",
	""MaxSpeed"": ""9999""
},
{
	""id"": ""8"",
	""distance"": ""450"",
	""ServerSpeed"": ""49"",
	""MaxSpeed"": ""9999""
},
{
	""id"": ""9"",
	""distance"": ""500"",
	""ServerSpeed"": ""51"",
	""MaxSpeed"": ""9999""
} 
],
""CarFrequency"": [
{
	""id"": ""0"",
	""distance"": ""1"",
	""ServerCarFreq"": ""0.125"",
	""ServerReverseCarFreq"": ""0.015""
},
{
	""id"": ""1"",
	""distance"": ""50"",
	""ServerCarFreq"": ""0.135"",
	""ServerReverseCarFreq"": ""0.015""
},
{
	""id"": ""2"",
	""distance"": ""100"",
	""ServerCarFreq"": ""0.135"",
	""ServerReverseCarFreq"": ""0.015""
},
{
	""id"": ""3"",
	""distance"": ""150"",
	""ServerCarFreq"": ""0.145"",
	""ServerReverseCarFreq"": ""0.020""
},
{
	""id"": ""4"",
	""distance"": ""200"",
	""ServerCarFreq"": ""0.155"",
	""ServerReverseCarFreq"": ""0.025""
},
{
	""id"": ""5"",
	""distance"": ""250"",
	""ServerCarFreq"": ""0.165"",
	""ServerReverseCarFreq"": ""0.030""
},
{
	""id"": ""6"",
	""distance"": ""300"",
	""ServerCarFreq"": ""0.175"",
	""ServerReverseCarFreq"": ""0.035""
},
{
	""id"": ""7"",
	""distance"": ""350"",
	""ServerCarFreq"": ""0.185"",
	""ServerReverseCarFreq"": ""0.030""
},
{
	""id"": ""8"",
	""distance"": ""400"",
	""ServerCarFreq"": ""0.195"",
	""ServerReverseCarFreq"": ""0.035""
},
{
	""id"": ""9"",
	""distance"": ""450"",
	""ServerCarFreq"": ""0.205"",
	""ServerReverseCarFreq"": ""0.030""
},
{
	""id"": ""10"",
	""distance"": ""500"",
	""ServerCarFreq"": ""0.215"",
	""ServerReverseCarFreq"": ""0.035""
},
{
	""id"": ""11"",
	""distance"": ""500"",
	""ServerCarFreq"": ""0.225"",
	""ServerReverseCarFreq"": ""0.035""
}
],
""Cars"": [
        {
	""index"": ""0"",
            ""amount"": ""0""
        }
        ,
        {
	""index"": ""1"",
            ""amount"": ""50""
        }
        ,
        {
	""index"": ""2"",
            ""amount"": ""100""
        }
        ,
        {
	""index"": ""3"",
            ""amount"": ""100""
        }
        ,
        {
	""index"": ""4"",
            ""amount"": ""100""
        }
        ,
        {
	""index"": ""5"",
            ""amount"": ""500""
        }
        ,
        {
	""index"": ""6"",
            ""amount"": ""500""
        }
        ,
        {
	""index"": ""7"",
            ""amount"": ""500""
        }
        ,
        {
	""index"": ""8"",
            ""amount"": ""500""
        }
        ,
        {
	""index"": ""9"",
            ""amount"": ""500""
        }
        ,
        {
	""index"": ""10"",
            ""amount"": ""100""
        }
        ,
        {
	""index"": ""11"",
            ""amount"": ""100""
        }
        ,
        {
	""index"": ""12"",
            ""amount"": ""2000""
        }
        ,
        {
	""index"": ""13"",
            ""amount"": ""150""
        }
        ,
        {
	""index"": ""14"",
            ""amount"": ""150""
        }
        ,
        {
	""index"": ""15"",
            ""amount"": ""750""
        }
        ,
        {
	""index"": ""16"",
            ""amount"": ""750""
        }
        ,
        {
	""index"": ""17"",
            ""amount"": ""750""
        }
        ,
        {
	""index"": ""18"",
            ""amount"": ""1000""
        }
        ,
        {
	""index"": ""19"",
            ""amount"": ""1000""
        }
        ,
        {
	""index"": ""20"",
            ""amount"": ""1000""
        }
        ,
        {
	""index"": ""21"",
            ""amount"": ""1000""
        }
        ,
        {
	""index"": ""22"",
            ""amount"": ""250""
        }
        ,
        {
	""index"": ""23"",
            ""amount"": ""250""
        }
        ,
        {
	""index"": ""24"",
            ""amount"": ""250""
        }
        ,
        {
	""index"": ""25"",
            ""amount"": ""300""
        }
        ,
        {
	""index"": ""26"",
            ""amount"": ""300""
        }
        ,
        {
	""index"": ""27"",
            ""amount"": ""300""
        }
        ,
        {
	""index"": ""28"",
            ""amount"": ""500""
        }
        ,
        {
	""index"": ""29"",
            ""amount"": ""500""
        }
        ,
        {
	""index"": ""30"",
            ""amount"": ""500""
        }
        ,
        {
	""index"": ""31"",
            ""amount"": ""500""
        }
        ,
        {
	""index"": ""32"",
            ""amount"": ""500""
        }
        ,
        {
	""index"": ""33"",
            ""amount"": ""500""
        }
        ,
        {
	""index"": ""34"",
            ""amount"": ""1000""
        }
        ,
        {
	""index"": ""35"",
            ""amount"": ""1000""
        }
        ,
        {
	""index"": ""36"",
            ""amount"": ""1000""
        },
        {
	""index"": ""37"",
            ""amount"": ""1000""
        },
        {
	""index"": ""38"",
            ""amount"": ""2000""
        },
        { 
	""index"": ""39"",
            ""amount"": ""1000""
        },
        {
	""index"": ""40"",
            ""amount"": ""1000""
        },
        { 
	""index"": ""41"",
            ""amount"": ""1000""
        },
        { 
	""index"": ""42"",
            ""amount"": ""1000""
        },
        { 
	""index"": ""43"",
            ""amount"": ""1000""
        },
	{ 
	""index"": ""45"",
            ""amount"": ""1000""
        },
	{ 
	""index"": ""46"",
            ""amount"": ""1000""
        } 

    ],
	""Codes"": [
			{
                ""id"": ""1"",
                ""code"": ""branedex"",
                ""tries"": ""5""
            }    
            ]
} ";

    // Use this for initialization
    void Awake()
	{
		// Only the first instance survives; it is kept alive across scene changes so its
		// coroutines and cached JSON outlive the scene that created it.
		if (!created)
		{
			DontDestroyOnLoad(this.gameObject);
			created = true;
		}
		else
		{
			// A second copy, for example from reloading the scene that holds this object, is
			// removed so that only one controller drives the loading state.
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Starts the admin stage. The state is set before the coroutine starts so that getAdminJSON
	/// can later tell whether this request is still the current one.
	/// </summary>
	public void GetAdminData()
	{
        Debug.Log("Amazontrack GetAdminData");
        GlobalVars.Instance.IsLoading = GlobalVars.LoadingState.LoadingAdmin;
        Loading = StartCoroutine(getAdminJSON());
	}

	/// <summary>
	/// Downloads the admin file, then parses either the new text or the text already held. The
	/// result is dropped entirely if IsLoading was moved to another state while the request was in
	/// flight.
	/// </summary>
	IEnumerator getAdminJSON()
	{
        Debug.Log("Amazontrack getAdminJSON" + GlobalVars.Instance.GetAdminURL());
        var www = new WWW(GlobalVars.Instance.GetAdminURL());
		yield return www;
        // Guards against a stale response: if another stage started meanwhile and changed
        // IsLoading, nothing is parsed or flagged.
        if (GlobalVars.Instance.IsLoading == GlobalVars.LoadingState.LoadingAdmin)
        {
            if (www.error == null)
            {
                // The downloaded text replaces the held copy, so later fallbacks reuse the last
                // good download rather than the embedded default.
                jsonAdmin = www.text;
                Debug.Log("DataFile parseAdminJSON");
                parseAdminJSON();
            }
            else
            {
                // On failure the held JSON (embedded default or an earlier download) is parsed
                // anyway so the game still gets usable values, and ServerError records that the
                // server could not be reached.
                parseAdminJSON();
                GlobalVars.Instance.ServerError = true;
                Debug.Log("Amazontrack ServerError parseAdminJSON");
            }
        }
    }

	/// <summary>
	/// Starts the gameplay data stage; like GetAdminData, it sets the state first so the
	/// coroutine's staleness check matches.
	/// </summary>
	public void GetGameData()
	{
        Debug.Log("Amazontrack GetGameData");
        GlobalVars.Instance.IsLoading = GlobalVars.LoadingState.LoadingData;
        Loading = StartCoroutine(getJSON());
	}

	/// <summary>
	/// Same download-then-parse pattern as getAdminJSON, guarded by the LoadingData state and
	/// falling back to the held jsonData on error.
	/// </summary>
	IEnumerator getJSON()
	{
        Debug.Log("Amazontrack getJSON");
        var www = new WWW(GlobalVars.Instance.GetDataURL());
		yield return www;
		if (GlobalVars.Instance.IsLoading == GlobalVars.LoadingState.LoadingData)
		{
			if (www.error == null)
			{
				jsonData = www.text;
				Debug.Log("DataFile getJSON parseJSON");
				parseJSON();
			}
			else
			{
				parseJSON();
				GlobalVars.Instance.ServerError = true;
				Debug.Log("Amazontrack ServerError parseJSON");
			}
		}
	}

	/// <summary>
	/// Copies admin flags and the two banner lists into GlobalVars, creates AmazonSkus for the
	/// later stages to append to, and finally marks the admin stage finished.
	/// </summary>
	void parseAdminJSON()
	{
        Debug.Log("Amazontrack parseAdminJSON");
        // Every lookup below indexes Features[0] and Ads[0]; any deeper keys or arrays beyond
        // those first elements are ignored.
        var N = SimpleJSON.JSON.Parse(jsonAdmin);
        GlobalVars.Instance.ADMINFILEVERSION = N["AdminFileVersion"];
        GlobalVars.Instance.ServerMaintenance = N["Features"][0]["ServerMaintenance"];
        GlobalVars.Instance.SalesFlag = N["Features"][0]["Sales"];
        // The first ForcedUpdate entry gives both the on/off flag and the version string stored in
        // versionNumber.
        GlobalVars.Instance.ForcedUpdateFlag = N["Features"][0]["ForcedUpdate"][0]["Flag"];
        GlobalVars.Instance.versionNumber = N["Features"][0]["ForcedUpdate"][0]["Data"];

        GlobalVars.Instance.BannersToShow = N["Features"][0]["Ads"][0]["BannersToShow"].AsInt;
        // The count comes from BannersCrossToShowV2, not BannersCrossToShow, to match the
        // BannersCrossV2 array read in the loop below. With the embedded defaults this is 5.
        GlobalVars.Instance.BannersCrossToShow = N["Features"][0]["Ads"][0]["BannersCrossToShowV2"].AsInt;
        // The current cross ad index starts at the cross banner count.
        GlobalVars.Instance.thisCrossAd = GlobalVars.Instance.BannersCrossToShow;
        GlobalVars.Instance.BannerList = new List<GlobalVars.Banners>();
        // Adds the number of banner images that SetBanners will fetch to the running download
        // total. With the defaults, 4 regular plus 5 cross banners adds 9; the promo stage adds
        // its own counts later.
        GlobalVars.Instance.downloadCnt += GlobalVars.Instance.BannersToShow + GlobalVars.Instance.BannersCrossToShow;
        // The loop trusts BannersToShow, so entry i must exist in Banners for every i below that
        // count.
        for (int i = 0; i < GlobalVars.Instance.BannersToShow; i++)
        {
            GlobalVars.Banners NewResult = new GlobalVars.Banners();
            // FIRETV selects the bannerTVurl link instead of bannerurl; image and action are read
            // the same way on both paths.
            if (GlobalVars.Instance.FIRETV)
            {
                NewResult.bannerURL = N["Features"][0]["Ads"][0]["Banners"][i]["bannerTVurl"];
            }
            else
            {
                NewResult.bannerURL = N["Features"][0]["Ads"][0]["Banners"][i]["bannerurl"];
            }
            NewResult.imageURL = N["Features"][0]["Ads"][0]["Banners"][i]["imageurl"];
            NewResult.action = N["Features"][0]["Ads"][0]["Banners"][i]["action"];
            GlobalVars.Instance.BannerList.Add(NewResult);
        }
        // AmazonSkus is recreated here and only appended to by parseJSON and parsePromoJSON, so
        // this stage must run before them for their SKUs to land in this list.
        GlobalVars.Instance.AmazonSkus = new List<string>();
        GlobalVars.Instance.BannerCrossList = new List<GlobalVars.Banners>();
        // Cross ad start and interval are reset to zero here rather than read from
        // BannersCrossStart and BannersCrossEvery.
        GlobalVars.Instance.thisCrossAdStart = 0;
        GlobalVars.Instance.thisCrossAdEvery = 0;
        GlobalVars.Instance.thisCrossCarAd = N["Features"][0]["Ads"][0]["BannersCrossCarAd"];
        for (int i = 0; i < GlobalVars.Instance.BannersCrossToShow; i++)
        {
            GlobalVars.Banners NewResult = new GlobalVars.Banners();

            if (GlobalVars.Instance.FIRETV)
            {
                NewResult.bannerURL = N["Features"][0]["Ads"][0]["BannersCrossV2"][i]["bannerTVurl"];
            }
            else
            {
                NewResult.bannerURL = N["Features"][0]["Ads"][0]["BannersCrossV2"][i]["bannerurl"];
            }
            NewResult.imageURL = N["Features"][0]["Ads"][0]["BannersCrossV2"][i]["imageurl"];
            NewResult.action = N["Features"][0]["Ads"][0]["BannersCrossV2"][i]["action"];
            // Only "deal" banners carry a SKU and coin and tries amounts; other actions leave
            // those fields at their defaults.
            if (NewResult.action == "deal")
            {
                NewResult.sku = N["Features"][0]["Ads"][0]["BannersCrossV2"][i]["sku"];
                NewResult.CoinsAmount = N["Features"][0]["Ads"][0]["BannersCrossV2"][i]["CoinsAmount"];
                NewResult.TriesAmount = N["Features"][0]["Ads"][0]["BannersCrossV2"][i]["TriesAmount"];
                // A non-empty deal SKU is added once; duplicates across banners are skipped by the
                // Contains check.
                if (NewResult.sku != string.Empty)
                {
                    if (!GlobalVars.Instance.AmazonSkus.Contains(NewResult.sku))
                    {
                        GlobalVars.Instance.AmazonSkus.Add(NewResult.sku);
                    }
                }
            }

            GlobalVars.Instance.BannerCrossList.Add(NewResult);
        }
        // Promo version and file name feed the promo stage: getPromoJSON compares this version
        // with the cached one, and GetPromoURL and GetPromoFilePath use this name. The name is
        // taken from PromoFileName2, not PromoFileName.
        GlobalVars.Instance.ServerPromoVersion = N["Features"][0]["PromoVersion"];
        GlobalVars.Instance.PromoFileName = N["Features"][0]["PromoFileName2"];
        // Marks the admin stage finished; this is reached on both the success and the fallback
        // path.
        GlobalVars.Instance.IsLoading = GlobalVars.LoadingState.LoadingAdminFinished;
    }

	/// <summary>
	/// Fills GlobalVars with gameplay tuning, prices and SKUs, the distance-based speed and traffic
	/// tables, coin and car products and redeem codes. Each list is rebuilt from scratch, so
	/// calling it again replaces rather than duplicates entries, except AmazonSkus which is only
	/// appended to.
	/// </summary>
	void parseJSON()
	{
		Debug.Log("Amazontrack parseJSON");
		Debug.Log("DataFile parseJSON start");

		var N = SimpleJSON.JSON.Parse(jsonData);

		GlobalVars.Instance.GADEBUG = N["googleAnalyticsDebug"];
		GlobalVars.Instance.StartingLives = N["startingLives"].AsInt;
		Debug.Log("GlobalVars.Instance.StartingLives = " + GlobalVars.Instance.StartingLives);
		GlobalVars.Instance.LivesVersion = N["LivesVersion"].AsInt;
		GlobalVars.Instance.PriceUnlock = N["PriceUnlock"];
		GlobalVars.Instance.PriceTries = N["PriceTries"];
		GlobalVars.Instance.PriceDeal = N["PriceDeal"];
		GlobalVars.Instance.TriesSku = N["TriesSku"];
		GlobalVars.Instance.UnlockSku = N["UnlockSku"];
		GlobalVars.Instance.TriesAmount = N["TriesAmount"].AsInt;
		GlobalVars.Instance.freeLives = N["freeLives"].AsInt;
        GlobalVars.Instance.freeLivesNextDay = N["freeLivesNextDay"].AsInt;
		GlobalVars.Instance.freeLivesMinutes = N["freeLivesMinutes"].AsInt;
		GlobalVars.Instance.MaxLives = N["MaxLives"].AsInt;
		GlobalVars.Instance.NotificationsDay1 = N["NotificationsDay1"].AsInt;
		GlobalVars.Instance.NotificationsDay2 = N["NotificationsDay2"].AsInt;
		GlobalVars.Instance.NotificationsDay3 = N["NotificationsDay3"].AsInt;
		GlobalVars.Instance.ThanksToPromoFlag = N["ThanksToPromoFlag"].AsInt;
		// Stored as a bool that is true only when the value is exactly 1; any other number, such
		// as the default 0, gives false.
		GlobalVars.Instance.CrossOutTries = N["CrossOutTries"].AsInt == 1;
		GlobalVars.Instance.CrossOutPremium = N["CrossOutPremium"].AsInt == 1;
		GlobalVars.Instance.ServerSpeedDisplayPlus = N["ServerSpeedDisplayPlus"].AsFloat;
		GlobalVars.Instance.UnlockCoins = N["UnlockCoins"].AsInt;
        GlobalVars.Instance.AdLives = N["AdLives"].AsInt;

        // The unlock SKU is added only if it is not already present and not null, so repeated
        // parses do not duplicate it. The same check follows for the tries SKU.
        if (!GlobalVars.Instance.AmazonSkus.Contains(GlobalVars.Instance.UnlockSku))
        {
            if (GlobalVars.Instance.UnlockSku != null)
            {
                GlobalVars.Instance.AmazonSkus.Add(GlobalVars.Instance.UnlockSku);
            }
        }

        if (!GlobalVars.Instance.AmazonSkus.Contains(GlobalVars.Instance.TriesSku))
        {
            if (GlobalVars.Instance.TriesSku != null)
            {
                GlobalVars.Instance.AmazonSkus.Add(GlobalVars.Instance.TriesSku);
            }
        }

        // Speed thresholds are kept in file order; with the defaults, distances rise from 1 to 500
        // and the speed from 35 to 51.
        GlobalVars.Instance.ServerSpeeds = new List<GlobalVars.ServerSpeed>();
		// Cast with as, so a missing or non-array Speeds value yields null here; the same pattern
		// is used for the other four tables below.
		SimpleJSON.JSONArray nodeSpeeds = N["Speeds"] as SimpleJSON.JSONArray;
		for (int i = 0; i < nodeSpeeds.Count; i++)
		{
			GlobalVars.ServerSpeed NewSpeed = new GlobalVars.ServerSpeed();
			NewSpeed.distance = nodeSpeeds[i]["distance"].AsInt;
			NewSpeed.speed = nodeSpeeds[i]["ServerSpeed"].AsFloat;
			NewSpeed.maxspeed = nodeSpeeds[i]["MaxSpeed"].AsFloat;
			GlobalVars.Instance.ServerSpeeds.Add(NewSpeed);
        }

		// Car frequency thresholds, parsed the same way as the speeds: one entry per JSON item in
		// file order, with a distance plus forward and reverse car frequencies.
		GlobalVars.Instance.ServerFreqs = new List<GlobalVars.ServerFreq>();
		SimpleJSON.JSONArray nodeFreqs = N["CarFrequency"] as SimpleJSON.JSONArray;
		for (int i = 0; i < nodeFreqs.Count; i++)
		{
			GlobalVars.ServerFreq NewFreq = new GlobalVars.ServerFreq();
			NewFreq.distance = nodeFreqs[i]["distance"].AsInt;
			NewFreq.ServerCarFreq = nodeFreqs[i]["ServerCarFreq"].AsFloat;
			NewFreq.ServerReverseCarFreq = nodeFreqs[i]["ServerReverseCarFreq"].AsFloat;
			GlobalVars.Instance.ServerFreqs.Add(NewFreq);
        }

		// Each coin pack also contributes its SKU to AmazonSkus, deduplicated. With the defaults
		// that adds four coin SKUs after the unlock and tries SKUs.
		GlobalVars.Instance.CoinProducts = new List<GlobalVars.CoinsProduct>();
		SimpleJSON.JSONArray nodeProds = N["Coins"] as SimpleJSON.JSONArray;
		for (int i = 0; i < nodeProds.Count; i++)
		{
			GlobalVars.CoinsProduct NewProduct = new GlobalVars.CoinsProduct();
			NewProduct.amount = nodeProds[i]["amount"].AsInt;
			NewProduct.triesAmount = nodeProds[i]["triesAmount"].AsInt;
			NewProduct.sku = nodeProds[i]["sku"];
			GlobalVars.Instance.CoinProducts.Add(NewProduct);
            if (!GlobalVars.Instance.AmazonSkus.Contains(NewProduct.sku))
            {
                if (NewProduct.sku != null)
                {
                    GlobalVars.Instance.AmazonSkus.Add(NewProduct.sku);
                }
            }
        }

        // Only the amount is read for each car; the entry's position in the array, not its index
        // key, is what places it in CarProducts.
        GlobalVars.Instance.CarProducts = new List<GlobalVars.CarsProducts>();
        SimpleJSON.JSONArray nodeCarProds = N["Cars"] as SimpleJSON.JSONArray;
        for (int i = 0; i < nodeCarProds.Count; i++)
        {
            GlobalVars.CarsProducts NewCarProduct = new GlobalVars.CarsProducts();
            NewCarProduct.amount = nodeCarProds[i]["amount"].AsInt;
            GlobalVars.Instance.CarProducts.Add(NewCarProduct);
        }

        // Redeem codes pair a code string with a number of tries.
        GlobalVars.Instance.CodeList = new List<GlobalVars.Codes>();
        SimpleJSON.JSONArray nodeCodes = N["Codes"] as SimpleJSON.JSONArray;
        for (int i = 0; i < nodeCodes.Count; i++)
        {
            GlobalVars.Codes NewCode = new GlobalVars.Codes();
            NewCode.code = nodeCodes[i]["code"];
            NewCode.tries = nodeCodes[i]["tries"].AsInt;
            GlobalVars.Instance.CodeList.Add(NewCode);
        }
        Debug.Log("DataFile parseJSON end");
        // Moves to LoadingDataFinished unless the state was already set to ServerError.
        if (GlobalVars.Instance.IsLoading != GlobalVars.LoadingState.ServerError)
        {
            GlobalVars.Instance.IsLoading = GlobalVars.LoadingState.LoadingDataFinished;
        }
    }
    /// <summary>
    /// Starts one image coroutine per entry in ResultsBanners, passing each entry its position in
    /// the list.
    /// </summary>
    public void GetBannersFromServer()
    {
        for (int i = 0; i < GlobalVars.Instance.ResultsBanners.Count; i++)
        {
            StartCoroutine(GlobalVars.Instance.ResultsBanners[i].GetBannerImageFromServerAndSave(i));
        }
    }
    /// <summary>
    /// Starts one download per regular and per cross banner; entry i fills slot i of serverImages
    /// or serverCrossImages, so those arrays need at least as many slots as the lists have entries.
    /// </summary>
    public void SetBanners()
    {
        for (int i = 0; i < GlobalVars.Instance.BannerList.Count; i++)
        {
            StartCoroutine(LoadImageData(i, GlobalVars.Instance.BannerList[i].imageURL));
        }
        for (int i = 0; i < GlobalVars.Instance.BannerCrossList.Count; i++)
        {
            StartCoroutine(LoadCrossImageData(i, GlobalVars.Instance.BannerCrossList[i].imageURL));
        }
    }
    /// <summary>
    /// Downloads one banner image and turns it into a sprite for serverImages[adNum]. The counters
    /// are bumped whether the download succeeded or not, so they count finished attempts rather
    /// than successes.
    /// </summary>
    public IEnumerator LoadImageData(int adNum, string url)
    {
        Debug.Log("Banner LoadImageData " + adNum + " start");
        var www = new WWW(url);
        yield return www;

        Debug.Log("Banner LoadImageData yield return");
        if (string.IsNullOrEmpty(www.error))
        {
            // The sprite covers the whole texture with its pivot at the bottom-left corner (0, 0);
            // for a 512 by 256 image the rect is (0, 0, 512, 256).
            GlobalVars.Instance.serverImages[adNum].sprite = Sprite.Create(www.texture, new Rect(0f, 0f, www.texture.width, www.texture.height), new Vector2(0f, 0f));
            Debug.Log("Banner Load " + url);
        }
        else
        {
            Debug.Log("Banner Load Null " + url);
        }
        // bannersLoaded counts only regular banners, while curDownIdx is the shared progress
        // counter also advanced by cross banners and compared against downloadCnt's total of
        // expected downloads.
        GlobalVars.Instance.bannersLoaded++;
        GlobalVars.Instance.curDownIdx++;
        www.Dispose();
    }

    /// <summary>
    /// Same as LoadImageData but for cross banners: the sprite goes to serverCrossImages, and only
    /// curDownIdx is advanced, not bannersLoaded.
    /// </summary>
    public IEnumerator LoadCrossImageData(int adNum, string url)
    {
        Debug.Log("Banner LoadImageData " + adNum + " start");
        var www = new WWW(url);
        yield return www;

        Debug.Log("Banner LoadImageData yield return");
        if (string.IsNullOrEmpty(www.error))
        {
            GlobalVars.Instance.serverCrossImages[adNum].sprite = Sprite.Create(www.texture, new Rect(0f, 0f, www.texture.width, www.texture.height), new Vector2(0f, 0f));
            Debug.Log("Banner Load " + url);
        }
        else
        {
            Debug.Log("Banner Load Null " + url);
        }
        www.Dispose();
        GlobalVars.Instance.curDownIdx++;
    }

    /// <summary>
    /// Starts the promo stage, which depends on the promo version and file name set by
    /// parseAdminJSON.
    /// </summary>
    public void GetPromoData()
    {
        GlobalVars.Instance.IsLoading = GlobalVars.LoadingState.LoadingPromo;
        Loading = StartCoroutine(getPromoJSON());
    }
    /// <summary>
    /// Joins the base URL and the file name directly, with no separator added, so the base has to
    /// end where the file name should begin.
    /// </summary>
    public string GetPromoURL()
    {
        string myURL = GlobalVars.Instance.PromoDataURLBase;
        myURL += GlobalVars.Instance.PromoFileName;
        return myURL;
    }
    /// <summary>
    /// Downloads a new promo file only when the server's promo version differs from the cached one,
    /// saves it to the persistent data path, then parses promos and starts their image coroutines.
    /// It waits for the last regular promo to report loaded before marking the stage finished.
    /// </summary>
    IEnumerator getPromoJSON()
    {
        bool get_new_promo = false;
        bool success = true;
        string error = "All Good";

        int sPromoV = GlobalVars.Instance.ServerPromoVersion;
        int cPromoV = GlobalVars.Instance.PromoVersion;

        // When the versions match nothing is downloaded: get_new_promo stays false and parsing
        // uses the saved file or the held JSON.
        if (sPromoV != cPromoV)
        {
            // The server version is written to PlayerPrefs before the download begins, so it is
            // stored even if the request then fails.
            PlayerPrefs.SetInt("PromoVersion", sPromoV);
            get_new_promo = true;
            var www = new WWW(GetPromoURL());
            yield return www;
            
            string promoFilePath = GetPromoFilePath();
            // The file is written only when the download succeeded and the file name resolved
            // inside the persistent data folder; FileMode.Create overwrites any earlier promo
            // file.
            if (www.error == null && promoFilePath != null)
            {
                using (FileStream f = new FileStream(promoFilePath, FileMode.Create))
                {
                    using (StreamWriter writer = new StreamWriter(f))
                    {
                        writer.Write(www.text);
                    }
                }
            }
            else if (www.error == null)
            {
                // A successful download with a rejected file name still counts as a failure, so
                // nothing is parsed.
                success = false;
                error = "Invalid promo file name";
            }
            else
            {
                success = false;
                error = www.error;
                
            }

        }

        // On success the promos are parsed from the saved file or the held JSON even when no
        // download took place.
        if (success)
        {
            parsePromoJSON(get_new_promo);
            int promocount = GlobalVars.Instance.Promo.Count;
            for (int i = 0; i < promocount; i++)
            {
                StartCoroutine(GlobalVars.Instance.Promo[i].SavePromoImageToFile(get_new_promo, i));
            }
            int promocount2 = GlobalVars.Instance.OOLPromo.Count;
            for (int i = 0; i < promocount2; i++)
            {
                // OOL promos continue the image index after the regular promos: with 6 regular
                // promos, OOL entry 0 uses index 6, so each image gets its own slot.
                StartCoroutine(GlobalVars.Instance.OOLPromo[i].SavePromoImageToFile(get_new_promo, i + promocount));
            }
            // Polls once per frame until the last regular promo reports loaded; it relies on there
            // being at least one entry in Promo.
            while (!GlobalVars.Instance.Promo[promocount - 1].PromoIsLoaded)
            {
                yield return null;
            }
            GlobalVars.Instance.IsLoading = GlobalVars.LoadingState.LoadingPromoFinished;
        }
        else
        {
            // On failure no promos are parsed, but the stage is still marked finished so the
            // loading flow can move on, with ServerError recording the problem.
            Debug.Log("Amazontrack ServerError parsePromoJSON");
            GlobalVars.Instance.ServerError = true;
            GlobalVars.Instance.IsLoading = GlobalVars.LoadingState.LoadingPromoFinished;
        }
    }
    /// <summary>
    /// Resolves PromoFileName under the persistent data folder and returns null if the resolved
    /// path falls outside it.
    /// </summary>
    private string GetPromoFilePath()
    {
        // The base ends with exactly one separator so that the prefix test matches only paths
        // inside the folder; a sibling folder whose name merely starts with the same text does not
        // pass.
        string basePath = Path.GetFullPath(Application.persistentDataPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string fullPath = Path.GetFullPath(Application.persistentDataPath + "/" + GlobalVars.Instance.PromoFileName);
        // A name such as "../other.txt" resolves to the parent folder, does not start with the
        // base and yields null, which callers treat as an invalid file name.
        if (!fullPath.StartsWith(basePath, System.StringComparison.Ordinal))
        {
            return null;
        }
        return fullPath;
    }
    /// <summary>
    /// Reads promos from the saved promo file if one exists, otherwise from the held jsonPromo, and
    /// appends them to the existing Promo and OOLPromo lists. These lists are added to, not
    /// recreated.
    /// </summary>
    void parsePromoJSON(bool get_new_promo)
    {
            // A null path, from a rejected file name, or a missing file leaves jsonPromo
            // unchanged, so the embedded default is parsed.
            string filePath = GetPromoFilePath();
            if (filePath != null && System.IO.File.Exists(filePath))
            {
                //read it
                using (StreamReader f = new StreamReader(filePath))
                {
                    jsonPromo = f.ReadToEnd();
                }
            }


        var N = SimpleJSON.JSON.Parse(jsonPromo);

        // The global start and interval come from the first Promos entry only; values in later
        // entries are not used for these two fields.
        GlobalVars.Instance.PromoEvery = N["Promos"][0]["PromoEvery"].AsInt;
        GlobalVars.Instance.PromoStart = N["Promos"][0]["PromoStart"].AsInt;
        // Adds one expected download per promo image, regular plus OOL, to the same total that the
        // banner stage added to.
        GlobalVars.Instance.downloadCnt += N["Promos"].Count + N["OOLPromos"].Count;
        for (int i = 0; i < N["Promos"].Count; i++)
        {
            GlobalVars.SwitchyPromo NewPromo = new GlobalVars.SwitchyPromo();
            NewPromo.PromoClaimed = false;
            NewPromo.PromoOn = N["Promos"][i]["PromoOn"].AsInt;
            // After any earlier server error every promo is switched off, whatever PromoOn says in
            // the file.
            if (GlobalVars.Instance.ServerError)
            {
                NewPromo.PromoOn = 0;
            }
            NewPromo.PromoImageURL = N["Promos"][i]["PromoImageURL"];
            NewPromo.PromoAction = N["Promos"][i]["PromoAction"];
            NewPromo.PromoClickURL = N["Promos"][i]["PromoClickURL"];
            NewPromo.PromoButtonText = N["Promos"][i]["PromoButtonText"];
            NewPromo.PromoSKU = N["Promos"][i]["PromoSKU"];
			NewPromo.PromoPrice = N["Promos"][i]["PromoPrice"];
			NewPromo.PromoAmount = N["Promos"][i]["PromoAmount"].AsInt;
			// BonusCoins is read though the embedded default has no such key, so with that default
			// it takes whatever AsInt gives for a missing key.
			NewPromo.BonusCoins = N["Promos"][i]["BonusCoins"].AsInt;
            NewPromo.PromoButtonX = N["Promos"][i]["PromoButtonX"].AsInt;
            NewPromo.PromoButtonY = N["Promos"][i]["PromoButtonY"].AsInt;
            NewPromo.PromoButtonWidth = N["Promos"][i]["PromoButtonWidth"].AsInt;
            NewPromo.PromoButtonHeight = N["Promos"][i]["PromoButtonHeight"].AsInt;
            GlobalVars.Instance.Promo.Add(NewPromo);
            // Non-empty promo SKUs are added to AmazonSkus once; Ad promos have an empty SKU and
            // are skipped.
            if (NewPromo.PromoSKU != string.Empty)
            {
                if (!GlobalVars.Instance.AmazonSkus.Contains(NewPromo.PromoSKU))
                {
                    if (NewPromo.PromoSKU != null)
                    {
                        GlobalVars.Instance.AmazonSkus.Add(NewPromo.PromoSKU);
                    }
                }
            }
        }
        // OOL promos are parsed field for field like the regular ones, including the ServerError
        // switch-off and the SKU collection, but go into OOLPromo.
        for (int i = 0; i < N["OOLPromos"].Count; i++)
        {
            GlobalVars.SwitchyPromo NewPromo = new GlobalVars.SwitchyPromo();
            NewPromo.PromoClaimed = false;
            NewPromo.PromoOn = N["OOLPromos"][i]["PromoOn"].AsInt;
            if (GlobalVars.Instance.ServerError)
            {
                NewPromo.PromoOn = 0;
            }
            NewPromo.PromoImageURL = N["OOLPromos"][i]["PromoImageURL"];
            NewPromo.PromoAction = N["OOLPromos"][i]["PromoAction"];
            NewPromo.PromoClickURL = N["OOLPromos"][i]["PromoClickURL"];
            NewPromo.PromoButtonText = N["OOLPromos"][i]["PromoButtonText"];
            NewPromo.PromoSKU = N["OOLPromos"][i]["PromoSKU"];
            NewPromo.PromoPrice = N["OOLPromos"][i]["PromoPrice"];
            NewPromo.PromoAmount = N["OOLPromos"][i]["PromoAmount"].AsInt;
            NewPromo.BonusCoins = N["OOLPromos"][i]["BonusCoins"].AsInt;
            NewPromo.PromoButtonX = N["OOLPromos"][i]["PromoButtonX"].AsInt;
            NewPromo.PromoButtonY = N["OOLPromos"][i]["PromoButtonY"].AsInt;
            NewPromo.PromoButtonWidth = N["OOLPromos"][i]["PromoButtonWidth"].AsInt;
            NewPromo.PromoButtonHeight = N["OOLPromos"][i]["PromoButtonHeight"].AsInt;
            GlobalVars.Instance.OOLPromo.Add(NewPromo);
            if (NewPromo.PromoSKU != string.Empty)
            {
                if (!GlobalVars.Instance.AmazonSkus.Contains(NewPromo.PromoSKU))
                {
                    if (NewPromo.PromoSKU != null)
                    {
                        GlobalVars.Instance.AmazonSkus.Add(NewPromo.PromoSKU);
                    }
                }
            }
        }
    }

}

/*
 * Holds constant app-wide settings read elsewhere: the app name, share and store links, ad
 * interval in minutes, feature flags and canvas auto-scaling references. Only the tablet check and
 * the values built on it depend on the device, through the screen's shorter side.
 */
using UnityEngine;
using System;

internal static class MyApplication
{
	public static string Name
	{
		get
		{
			return "Lab Outbreak";
		}
	}

	public static string AppShareUrl
	{
		get
		{
			return "https://fb.me/YOUR_APP_LINK_ID";
		}
	}

	public static string StoreUrl
	{
		get
		{
			return "market://details?id=com.example.arrows.android";
		}
	}

    public static string FacebookPageUrl
	{
		get
		{
			return "https://www.facebook.com/lab.outbreak";
		}
	}

	public static int ShowAdsFrequencyMinutes
	{
		get
		{
			return 5;
		}
	}

	public static bool PrivacyOnlyMe
	{
		get
		{
			return false;
		}
	}

	public static bool IsTestingPerformanceMode
	{
		get
		{
			return false;
		}
	}
	
	public static bool SocialPlatformsEnabled
	{
		get
		{
			return true;
		}
	}
	
	public static float AutoScalerReferenceHeight
	{
		get
		{
			return 480;
		}
	}
	
	public static float AutoScalerReferenceHeightMaxPhysicalLength
	{
		get
		{
			// A device whose shorter screen side measures 10 cm or more counts as a tablet and
			// gets 10 cm; other devices get 7.5 cm.
			return IsTablet ? 10f /* cm */ : 7.5f /* cm */;
		}
	}
	
	public static float AutoScalerReferenceHeightMaxPercentage
	{
		get
		{
			return 0.9f;
		}
	}

	public static string HashSalt
	{
		get
		{
			// Starts with the device's unique identifier, so the salt differs from one device to
			// another.
			return SystemInfo.deviceUniqueIdentifier + "YOUR_HASH_SALT";
		}
	}

	public static bool IsTablet
	{
		get
		{
			return CanvasAutoScaleFactor.PixelToCentimeters (Math.Min (Screen.width, Screen.height)) >= 10;
		}
	}

	public static int TestRewardCointAmount
	{
		get
		{
			return 0;
		}
	}
}

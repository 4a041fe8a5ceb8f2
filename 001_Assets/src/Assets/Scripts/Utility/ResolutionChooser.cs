/*
 * Chooses a texture resolution tier for the device. A resolution tweak of exactly SD, HD or Retina
 * wins, and any other value falls through to the screen-size rule. That result is capped at Retina
 * by comparing the enum's integer values. The texture-size and device-model checks are separate
 * public choosers that ChooseResolution does not call.
 */
using System;
using UnityEngine;

public class ResolutionChooser {
    // texture max size suits android devices better, since screen size is same for different android devices and so dpi gives wrong results sometimes
    public static int textureSizeRetina = 4096;
    public static int textureSizeHD = 2048;
    /// <summary>
    /// Memory limits in megabytes, the unit SystemInfo.systemMemorySize reports.
    /// </summary>
    public static int systemRamSizeRetina = 1024;
    public static int systemRamSizeHD = 512;

    public static ResolutionType ChooseResolution() {
        // you can override resolution using Tweaks
        string resolutionOverride = TelmeVan.Development.MCM.Tweaks.Get("resolution", string.Empty);
        if (resolutionOverride != string.Empty) {
            if (resolutionOverride == "SD") {
                return ResolutionType.SD;
            } else if (resolutionOverride == "HD") {
                return ResolutionType.HD;
            } else if (resolutionOverride == "Retina") {
                return ResolutionType.Retina;
            }
        }

        ResolutionType maxResolutionSupported = ResolutionType.Retina;

        return (ResolutionType)Math.Min((int)maxResolutionSupported, (int)ChooseResolutionByScreenSize());
    }

    public static ResolutionType ChooseResolutionByScreenSize() {
        // Without a usable dpi the diagonal cannot be computed, so memory decides instead.
        if (Screen.dpi <= float.Epsilon) {
            return ChooseResolutionBySystemMemory();
        }
        // Diagonal in inches: 1280x720 at 320 dpi gives about 1468.6/320 ≈ 4.6, so HD. A diagonal
        // of 5.0 inches or less gives HD, and anything larger gives Retina.
        double screenSize = Math.Sqrt(Screen.width*Screen.width+Screen.height*Screen.height)/Screen.dpi;
        return screenSize <= 5.0 ? ResolutionType.HD : ResolutionType.Retina;
    }

    public static ResolutionType ChooseResolutionByMaxTextureSize() {
        ResolutionType resType = ResolutionType.Retina;
        // Below 2048 gives SD, 2048 to 4095 gives HD, and 4096 or more gives Retina.
        if (SystemInfo.maxTextureSize < textureSizeRetina) {
            if (SystemInfo.maxTextureSize < textureSizeHD) {
                resType = ResolutionType.SD;
            } else {
                resType = ResolutionType.HD;
            }
        }
        return resType;
    }

    public static ResolutionType ChooseResolutionBySystemMemory() {
        ResolutionType resType = ResolutionType.Retina;
        // Devices under 512 MB get HD and all others get Retina. This rule never returns SD.
        if (SystemInfo.systemMemorySize < systemRamSizeHD) {
            resType = ResolutionType.HD;
        }
        return resType;
    }

    public static ResolutionType ChooseResolutionByDevice() {
        ResolutionType resType = ResolutionType.Retina;
        // Only an exact match on the model string lowers this device to HD.
        if (SystemInfo.deviceModel == "samsung Galaxy Nexus") {
            resType = ResolutionType.HD;
        }
        return resType;
    }

    public static void PrintSystemInfo() {
        Debug.Log("%%%%%%%%%%%%%%%%%%%        SystemInfo.operatingSystem" + SystemInfo.operatingSystem.ToString());
        Debug.Log("%%%%%%%%%%%%%%%%%%%        SystemInfo.systemMemorySize" + SystemInfo.systemMemorySize.ToString());
        Debug.Log("%%%%%%%%%%%%%%%%%%%        SystemInfo.graphicsMemorySize" + SystemInfo.graphicsMemorySize.ToString());
        Debug.Log("%%%%%%%%%%%%%%%%%%%        SystemInfo.maxTextureSize" + SystemInfo.maxTextureSize.ToString());
        Debug.Log("%%%%%%%%%%%%%%%%%%%        SystemInfo.deviceModel" + SystemInfo.deviceModel.ToString());
    }
}

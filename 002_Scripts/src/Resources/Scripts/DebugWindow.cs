/*
 * Drives an in-game debug panel. Button handlers switch the panel, an FPS readout and the
 * colour-correction effect on and off. Slider handlers show each slider's value on its label and
 * push it into the colour curves on the main camera. Start must run before any slider or post-FX
 * handler, because it fetches the ColorCorrectionCurves component those handlers write to. Update
 * only does work while the FPS readout is on.
 */
using System;
using UnityEngine;

[Serializable]
public class DebugWindow : MonoBehaviour
{
    public GameObject  debugPanel;
    public Boolean bDisplay;
    /// <summary>
    /// Frame and elapsed-time totals for the current FPS sample; Update resets both when a sample
    /// completes.
    /// </summary>
    public int m_frameCounter = 0;
    public float m_timeCounter = 0.0f;
    public float m_lastFramerate = 0.0f;
    /// <summary>
    /// Length in seconds of one FPS sample window.
    /// </summary>
    public float m_refreshTime = 0.5f;
    public UILabel     fpsLabel;
    public Boolean bFPSDisplay;
    public UISlider    debugSliderRed,debugSliderGreen,debugSliderBlue,debugSliderRed01,debugSliderGreen01,debugSliderBlue01,debugSliderSaturation;
    public UILabel     debugSliderRedLabel,debugSliderGreenLabel,debugSliderBlueLabel,debugSliderRedLabel01,debugSliderGreenLabel01,debugSliderBlueLabel01,debugSliderSaturationLabel;
    public Camera      gameCamera;
    public ColorCorrectionCurves colorCurves;
    public GameObject mapContent;
    public UISlider mapZoomSlider;
    public UILabel     zoomLabel;
    public Boolean bPostFX;

    public virtual void  debugZoom (){
        float mapZoomFloat = mapZoomSlider.value;
        // Maps the slider's 0–1 value onto 0.1–5, so a slider value of 0.5 gives 0.1 + 0.5 * 4.9 =
        // 2.55.
        float myZoom = Normalize( 0.1f, 5.0f, 0, 1, mapZoomFloat );
        zoomLabel.text = mapContent.transform.localScale.x.ToString("f2");
    }
    public virtual void  Start (){
        gameCamera = Camera.main;
        
        // Matches the flag to the panel's real state so that the first DebugDisplay call inverts
        // what is actually shown.
        bDisplay = (debugPanel.activeSelf);
        
        colorCurves = (ColorCorrectionCurves)gameCamera.GetComponent(typeof(ColorCorrectionCurves));
        
        // If the main camera has no ColorCorrectionCurves component, colorCurves stays null and
        // the startup saturation of 1.38 is not applied.
        if(colorCurves != null){
            colorCurves.enabled = true;
            colorCurves.saturation = 1.38f;
        }
    }
    public virtual void  Update (){
            //FPS Display default is FALSE
            if( bFPSDisplay == true){
            // Frames are counted until the window fills. For example, 30 frames over 0.5 s gives a
            // reading of 60 FPS at the next reset.
            if (m_timeCounter < m_refreshTime)
            {
            m_timeCounter += Time.deltaTime;
            m_frameCounter++;
            }
            else 
            {
            //This code will break if you set your m_refreshTime to 0, which makes no sense.
            m_lastFramerate = (float)m_frameCounter/m_timeCounter;
            m_frameCounter = 0;
            m_timeCounter = 0.0f;
            }    
            // The label is rewritten every frame, but its text only changes when a sample
            // completes.
            fpsLabel.text = "FPS: " + m_lastFramerate.ToString("f2");
        }    
    }
    public virtual void  DebugDisplay (){
        if( bDisplay == false){
            Debug.Log("Setting Panel to True");
            debugPanel.SetActive(true);
            bDisplay = true;
        }
        else if( bDisplay == true){
            Debug.Log("Setting Panel to False");
            debugPanel.SetActive(false);
            bDisplay = false;
        }
    }
    public virtual void  fpsDisplay (){
        if( bFPSDisplay == false){
            Debug.Log("Setting FPS Display to True");
            fpsLabel.gameObject.SetActive(true);
            bFPSDisplay = true;
        }
        else if( bFPSDisplay == true){
            Debug.Log("Setting FPS Display to False");
            fpsLabel.gameObject.SetActive(false);
            bFPSDisplay = false;
        }
    }
    public virtual void  togglePostFX (){
        if( bPostFX == false){
            Debug.Log("Toggling Post FX to True");
            colorCurves.enabled = true;
            bPostFX = true;
        }
        else if( bPostFX == true){
            Debug.Log("Toggling Post FX to False");
            colorCurves.enabled = false;
            bPostFX = false;
        }   
    }
    public virtual void  sliderRed_00 (){
        float floatToSet_00 = debugSliderRed.value;
        debugSliderRedLabel.text = floatToSet_00.ToString("f2");
        // Sets key index 1 of the red channel curve to the slider value, so that curve point
        // follows the slider.
        setKeyframe( floatToSet_00, colorCurves.redChannel,1, floatToSet_00);
    }
    public virtual void  sliderRed_01 (){
        float floatToSet_01 = debugSliderRed01.value;
        debugSliderRedLabel01.text = floatToSet_01.ToString("f2");
    }
    public virtual void  sliderGreen (){
        float floatToSetGreen = debugSliderGreen.value;
        debugSliderGreenLabel.text = floatToSetGreen.ToString("f2");
        setKeyframe( floatToSetGreen, colorCurves.greenChannel,1, floatToSetGreen);
    }
    public virtual void  sliderBlue (){
        float floatToSetBlue = debugSliderBlue.value;
        debugSliderBlueLabel.text = floatToSetBlue.ToString("f2");
        setKeyframe( floatToSetBlue, colorCurves.blueChannel,1, floatToSetBlue);
    }
    public virtual void  sliderSaturation (){
        float floatToSetSaturation = debugSliderSaturation.value;
        debugSliderSaturationLabel.text = floatToSetSaturation.ToString("f2");
        // Maps the slider's 0–1 value onto 0–5, so a slider value of 0.5 gives a saturation of
        // 2.5.
        float myValue = Normalize( 0.0f, 5, 0, 1, floatToSetSaturation );
        colorCurves.saturation = myValue;
    }
    public virtual float  Normalize (float normalMin, float normalMax, float dataRangeLow, float dataRangeHigh, float floatToNormalize){
        float x;
        // Linear remap from the data range onto the target range. dataRangeLow and dataRangeHigh
        // must differ, because their difference is the divisor.
        x = normalMin + (floatToNormalize - dataRangeLow) * (normalMax - normalMin) / (dataRangeHigh - dataRangeLow);
        return x;
    }
    public virtual void  setKeyframe (float theSlider, AnimationCurve theAnimCurve, int getKey, float setKey){
        // Keyframe is a struct, so this copy must be written back with MoveKey before the curve
        // sees the new value.
        Keyframe theKey = theAnimCurve[getKey];
        theKey.value = setKey;
        theAnimCurve.MoveKey( getKey, theKey );
        // Updates the effect from the edited curves so the moved key takes effect.
        colorCurves.UpdateParameters();
        Debug.Log("The Animation Key value is: " + theAnimCurve[getKey].value + " and the new Key Value is: " + theKey.value);    
    }
}

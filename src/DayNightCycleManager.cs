/*
 * Runs an endless day and night loop as chained coroutines: DayNightCycle sets up the day with
 * random weather and music, waits DAY_DURATION, starts changeToNight, waits NIGHT_DURATION, then
 * starts changeToDay, which at its end starts DayNightCycle again. The transitions move the sun
 * light and the planet material's _RimColor through an intermediate colour, advance Wish bonus
 * conditions and swap the day and night ambient loops. Clouds fade in and out through setAlpha.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DayNightCycleManager : MonoBehaviour
{

    public Color SUN_LIGHT_DAY;
    public Color SUN_LIGHT_NIGHT;

    public Color SUN_DAY2NIGHT;
    public Color SUN_NIGHT2DAY;

    public Color DAY_RIM_COLOR;
    public Color NIGHT_RIM_COLOR;

    public Light sun_light;
    
    public Material planet_mat;

    /// <summary>
    /// Durations in seconds; with changeToNight overlapping the night wait and changeToDay taking
    /// about 14 seconds, a full cycle is about 3 + 400 + 200 + 14 = 617 seconds.
    /// </summary>
    private int DAY_DURATION = 400;
    private int NIGHT_DURATION = 200;

    float ambient_light = 1f;

    /// <summary>
    /// Per-second Lerp factor applied each frame from the current colour, so the approach is
    /// exponential: after a 2-second window about e^-1.6, roughly 20 percent, of the gap remains.
    /// </summary>
    float speed = 0.8f;
    public Color rim_color_Aux;

    public GameObject clouds;
    public Material clouds_material;

    public GameObject snow;
    void Start()
    {
        clouds.SetActive(false);
        snow.SetActive(false);
        StartCoroutine(DayNightCycle());  
    }

    IEnumerator DayNightCycle()
    {
        // One day in three is cloudy, with snow added at Christmas; the clouds' tint alpha fades
        // from 0 to 0.4 over two seconds.
        if (Random.Range(0, 3) == 0)
        {
            clouds.SetActive(true);
            if (MainActivity.getInstance().b_christmas)
            {
                snow.SetActive(true);
            }
            LeanTween.value(this.gameObject, setAlpha, 0f, 0.4f, 2f);
            // Music changes only when the enemies manager lists no enemies.
            if (MainActivity.getInstance().enemies_manager.enemies_controllers.Count == 0)
            {
                if (!MainActivity.getInstance().b_christmas)
                {
                    SoundManagerActivity.getInstance().PlayMusic(SoundManagerActivity.music_ambient2, 0, true, 0.1f);
                }
                else
                {
                    SoundManagerActivity.getInstance().PlayMusic(SoundManagerActivity.music_crhistmas, 0, true, 0.2f);
                }
            }
            
        }
        else
        {
            // On a clear day an ambient track is started only if neither ambient track is already
            // playing, so a cloudy day's track carries on.
            if (!SoundManagerActivity.getInstance().IsPlayingMusic(SoundManagerActivity.music_ambient) && 
                !SoundManagerActivity.getInstance().IsPlayingMusic(SoundManagerActivity.music_ambient2))
            {
                if(MainActivity.getInstance().enemies_manager.enemies_controllers.Count == 0) SoundManagerActivity.getInstance().PlayMusic(SoundManagerActivity.music_ambient,0,true,0.1f);
            }
            
        }
        yield return new WaitForSeconds(3f);
        SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.day_ambient,0,true,0.5f);
        rim_color_Aux = DAY_RIM_COLOR;
        planet_mat.SetColor("_RimColor", rim_color_Aux);
        yield return new WaitForSeconds(DAY_DURATION); //400
        // Runs alongside this coroutine, which goes straight on to fading the clouds and waiting
        // out the night.
        StartCoroutine(changeToNight());

        if(clouds.activeSelf)
        {
            // Clouds fade out at nightfall, and clouds and snow are deactivated only once the fade
            // completes.
            LeanTween.value(this.gameObject, setAlpha, 0.4f, 0f, 2f).setOnComplete(()=> { clouds.SetActive(false);snow.SetActive(false); });
        }

        Debug.Log("START NIGHT");
        yield return new WaitForSeconds(NIGHT_DURATION); //200
        StartCoroutine(changeToDay());
        Debug.Log("START DAY");
    }

    IEnumerator changeToNight()
    {
        WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Bonus, 2, 1);
        SoundManagerActivity.getInstance().StopSound(SoundManagerActivity.day_ambient, true);
        // A 2-second lerp toward the dusk colour, a 10-second hold, then a 2-second lerp to the
        // night colours, about 14 seconds in all.
        float ini_time = Time.time;
        while(Time.time - ini_time < 2f)
        {
            sun_light.color = Color.Lerp(sun_light.color,SUN_DAY2NIGHT,speed * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(10f);
        SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.night_ambient, 0, true, 0.2f);
        ini_time = Time.time;
        while (Time.time - ini_time < 2f)
        {
            sun_light.color = Color.Lerp(sun_light.color, SUN_LIGHT_NIGHT, speed * Time.deltaTime);
            rim_color_Aux = Color.Lerp(rim_color_Aux, NIGHT_RIM_COLOR, speed * Time.deltaTime);
            planet_mat.SetColor("_RimColor", rim_color_Aux);
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator changeToDay()
    {
        WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Bonus, 13, 1);
        SoundManagerActivity.getInstance().StopSound(SoundManagerActivity.night_ambient, true);
        float ini_time = Time.time;
        while (Time.time - ini_time < 2f)
        {
            sun_light.color = Color.Lerp(sun_light.color, SUN_NIGHT2DAY, speed * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(10f);
        ini_time = Time.time;
        while (Time.time - ini_time < 2f)
        {
            sun_light.color = Color.Lerp(sun_light.color, SUN_LIGHT_DAY, speed * Time.deltaTime);
            rim_color_Aux = Color.Lerp(rim_color_Aux, DAY_RIM_COLOR, speed * Time.deltaTime);
            planet_mat.SetColor("_RimColor", rim_color_Aux);
            yield return new WaitForEndOfFrame();
        }
        // Each restart rolls the weather and music choice again.
        StartCoroutine(DayNightCycle());
    }

    private void setAlpha(float val)
    {
        // Keeps the tint RGB and replaces only alpha, on the material itself, so every renderer
        // using clouds_material fades together.
        Color col = clouds_material.GetColor("_TintColor");
        clouds_material.SetColor("_TintColor", new Color(col.r,col.g,col.b,val));
    }
}

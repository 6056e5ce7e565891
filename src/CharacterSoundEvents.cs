/*
 * Plays character sound effects through the SoundManagerActivity singleton, one public
 * parameterless method per sound event, each picking a clip and a fixed volume. The tool sound
 * depends on MainActivity's currently selected tool and, for the hammer, on the Character cached
 * in Start, so Start must have run before playSoundTool is called with the hammer selected.
 */
using UnityEngine;

public class CharacterSoundEvents : MonoBehaviour
{
    private Character character;

    // Start is called before the first frame update
    public void Start()
    {
        // Caches the character from the actions manager once; only the hammer branch of
        // playSoundTool reads it, through its break_rock flag.
        character = MainActivity.getInstance().actions_manager.character_movement;
    }

    public void playSoundTool()
    {
        // The selected tool is compared as an int against the ToolsGUI.TOOLS values; at most one
        // branch matches a given value, and a tool not listed here plays nothing.
        if (MainActivity.getInstance().tool_selected == (int)ToolsGUI.TOOLS.TOOL_AXE) //hacha
        {
            SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.cut_tree, 0, false, 0.05f);
        }
        if (MainActivity.getInstance().tool_selected == (int)ToolsGUI.TOOLS.TOOL_HOE) //hoe
        {
            // Integer Random.Range excludes the upper bound, so this yields 0 or 1 with equal
            // odds, choosing between the two hoe samples.
            if (Random.Range(0,2) == 0)
            {
                SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.hoe1, 0, false, 0.1f);
            }
            else
            {
                SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.hoe2, 0, false, 0.1f);
            }
        }
        else if (MainActivity.getInstance().tool_selected == (int)ToolsGUI.TOOLS.TOOL_HAMMER) // martillo
        {
            // The same hammer swing sounds like hitting rock when break_rock is set and like
            // building otherwise.
            if (character.break_rock)
            {
                SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.hammer_rock, 0, false, 0.1f);
            }
            else
            {
                SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.build, 0, false, 0.1f);
            }
        }
        else if (MainActivity.getInstance().tool_selected == (int)ToolsGUI.TOOLS.TOOL_BUCKET) // watering
        {
            SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.throw_water, 0, false, 0.2f);
        }
        else if (MainActivity.getInstance().tool_selected == (int)ToolsGUI.TOOLS.TOOL_STAFF) // magic
        {
            SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.magic_throw, 0, false, 0.3f);
        }
        else if (MainActivity.getInstance().tool_selected == (int)ToolsGUI.TOOLS.TOOL_TORCH) // torch
        {
            SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.torch, 0, false, 0.05f);
        }
        else if (MainActivity.getInstance().tool_selected == (int)ToolsGUI.TOOLS.TOOL_SWORD) // sword
        {
            // Same half-and-half choice as the hoe, between two sword samples at a louder volume.
            if(Random.Range(0,2) == 0)
            {
                SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.sword1, 0, false, 0.5f);
            }else{
                SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.sword2, 0, false, 0.5f);
            }
            
        }

    }

    public void playSoundStep1()
    {
        // Picks one of two step samples with equal odds; this method draws from step1 and step3
        // and playSoundStep2 from step2 and step4, so calling them in turn alternates between the
        // two pairs.
        int variant = Random.Range(0,2);
        if (variant == 0)
        {
            SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.step1, 0, false, 0.02f);
        }
        else if(variant == 1)
        {
            SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.step3, 0, false, 0.02f);
        }
    }
    public void playSoundStep2()
    {
        int variant = Random.Range(0,2);
        if (variant == 0)
        {
            SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.step2, 0, false, 0.02f);
        }
        else if(variant == 1)
        {
            SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.step4, 0, false, 0.02f);
        }
    }
    /// <summary>
    /// Single fixed sounds with no conditions, unlike the tool and step methods.
    /// </summary>
    public void magicPrev()
    {
        SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.magic_prev, 0, false, 0.1f);
    }

    public void pick()
    {
        SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.pick, 0, false, 0.2f);
    }
}

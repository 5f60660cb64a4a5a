/*
 * Swaps textures on named parts of a sprite and can undo the swap. add queues a texture with its
 * part name and a new material, keeping three lists index-aligned. changeTexture applies every
 * queued entry to one sprite and records the parts it changed. revertTexture, which also runs on
 * destroy, calls RevertChangedMaterial on each recorded part.
 */
using UnityEngine;
using System;
using System.Collections;

using Random = UnityEngine.Random;

public class CChangeTexture : MonoBehaviour
{
    public CChangeTexture()
    {
    }
    private ArrayList changeParts = new ArrayList();
    private ArrayList changeNameList = new ArrayList();
    private ArrayList loadTexList = new ArrayList();
    private ArrayList changeMaterial = new ArrayList();

    public void add(Texture tex, string name, SsSprite sprite)
    {
        // Check Exist
        if (tex == null)
        {
            // A null texture is skipped entirely, so the three lists never fall out of step.
            return;
        }

        loadTexList.Add(tex);
        changeNameList.Add(name);
        changeMaterial.Add(new Material(Shader.Find("Ss/NonColorMixAlpha")));
    }


    void OnDestroy()
    {
        // Reverting runs before the lists are cleared.
        revertTexture();
        loadTexList.Clear();
        changeNameList.Clear();
        changeMaterial.Clear();
    }

    public void revertTexture()
    {
        for (int i = 0; i < changeParts.Count; i++)
        {
            SsPart part = changeParts[i] as SsPart;
            if (part == null)
            {
                CDebug.PRINT("CChangeTexture_dest  part_null");
                continue;
            }

            part.RevertChangedMaterial();
        }
        changeParts.Clear();
    }

    public void changeTexture(SsSprite sprite)
    {
        if (changeNameList.Count < 1)
        {
            CDebug.PRINT("[!] texture not found");
            return;
        }

        for (int i = 0; i < changeNameList.Count; i++)
        {
            SsPart part = sprite.GetPart(((String)changeNameList[i]));
            
	    // Names that the sprite does not have are skipped, and their queued texture stays unused.
	    if(part == null)
	    {
                continue;
	    }
	    Texture tex = (Texture)loadTexList[i];
            Material material = part.GetMaterial();
            Material replaceMat = ((Material)changeMaterial[i]);

            // The replacement takes the part's current shader, replacing the one found in add, and
            // the queued texture becomes its _MainTex.
            replaceMat.shader = material.shader;
            replaceMat.name = material.name + "_(clone)";
            replaceMat.SetTexture("_MainTex", tex);
            part.ChangeMaterial(((Material)changeMaterial[i]));
            // Recorded so revertTexture can undo the change; that list is emptied after each
            // revert.
            changeParts.Add(part);

  
        }

    	sprite.UpdateAlways();
    }
}

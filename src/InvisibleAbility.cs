/*
 * Makes the animal invisible for a set time by swapping the start model's material and then
 * restoring the customized look. Start adds the ability as its own activator, so no outside
 * trigger is needed. Act starts a timer coroutine, and UpdateLevel sets the duration from a
 * per-level table.
 */
using UnityEngine;
using System.Collections;

public class InvisibleAbility : ActiveAbility
{
    public float timeInvisible = 20;
    public Shader newShader;
    public Shader oldShader;
    public GameObject startModel;
    public bool activeInvisible = false;
    public float[] perLevelUpdateTime;

    private MoveAbility moveAbility;
    private CustomizeAbillity customizeAbillity;
    public Material[] materials;

    private Coroutine InvisibleCoroutine;
    
    protected override void Start()
    {
        base.Start();
        moveAbility = GetAbility<MoveAbility>();
        customizeAbillity = GetAbility<CustomizeAbillity>();
        
        // With itself as the only activator, the ability stays active unless a deactivator is
        // added.
        AddActivator(this);
    }
    
    public override void Act()
    {
        base.Act();
        Debug.Log("dsd");

      
        if (inMenu) return;
        
        // A second Act while invisible does nothing, and the timer is not restarted.
        if (!activeInvisible)
        {
            activeInvisible = true;

            InvisibleMaterial();

            if (InvisibleCoroutine!=null)
                StopCoroutine(InvisibleCoroutine);
            InvisibleCoroutine = StartCoroutine(StartInvisibleCoroutine());
        }
        
        
        
    }

    IEnumerator StartInvisibleCoroutine()
    {
        yield return new WaitForSeconds(timeInvisible);
        activeInvisible = false;
        SimpleMaterial();
    }
    
    
    
    
    
    
    #region InvisibleMaterial

    void InvisibleMaterial()
    {
       
        var renderer = startModel.GetComponent<Renderer>();
        // The material is picked by the customization level, so materials needs an entry for each
        // such level.
        renderer.material = materials[customizeAbillity.level];
        
    }
    void SimpleMaterial()
    {
        // Reapplies the selected customization to end invisibility.
        customizeAbillity.SetCustom(customizeAbillity.selected);
    }

    #endregion

   

    #region TimeInvisible
    public override void UpdateLevel()
    {
        base.UpdateLevel();
        
        if (playerAbility)
        {
            // perLevelUpdateTime needs at least level+1 entries.
            timeInvisible = perLevelUpdateTime[level];
        }
    }
    #endregion
}

/*
 * Turns block-removal combos into a fever gauge and runs a timed fever phase, moving Normal to
 * FeverEnable to FeverMode and back. OnRemoveBlocks, subscribed in Initialize, adds score only in
 * Normal. Reaching the data's threshold switches to FeverEnable, after which ApplyFeverMode must
 * be called to start the countdown. Update returns to Normal with a zero score once time runs out,
 * and events report score, remaining time and each transition.
 */
using Zenletia.Model;
using Zenletia.Support;
using UnityEngine;

namespace Zenletia.Game
{
	public class FeverMode : MonoBehaviour 
	{
	    public delegate void OnIntEvent(int value);
	    public event OnIntEvent onFeverModeScore;
	
	    public delegate void OnVoidEvent();
	    public event OnVoidEvent onFeverModeEnable;
	    public event OnVoidEvent onFeverModeStart;
	    public event OnVoidEvent onFeverModeEnd;
	    
	    public delegate void OnFloatEvent(float value);
	    public event OnFloatEvent onFeverModeLeftTime;
	    public event OnFloatEvent onAddFeverModeTime;
	
	    public bool IsFeverMode {
	        get { return this.feverStatus == FeverStatus.FeverMode; }
	    }
	    
	    public bool IsNormalMode {
	        get { return this.feverStatus == FeverStatus.Normal; }
	    }
	
	    public int FeverModeMaxScore {
	        get { return this.feverModeData.GetFeverScore(); }
	    }
	
	    public float FeverModeTime {
	        get { return this.feverModeData.GetFeverTime() + addFeverModeTime; }
	    }
	
	    public float DefaultFeverTime{
	        get { return feverModeData.GetFeverTime(); }
	    }
	
	    public float AddedFeverTime{
	        get { return addFeverModeTime; }
	    }
	
	    public void Initialize(GameManager gameManager)
	    {
	        this.feverModeData = FeverModeData.Load();
	        this.feverModeData.Initialize();
	        
	        this.feverStatus = FeverStatus.Normal;
	        this.feverScore = 0;
	        this.addFeverModeTime = 0;
	        
	        gameManager.onRemoveBlocks += this.OnRemoveBlocks;
	    }
	    
	    public void Clear()
	    {
	    }
	    
	    /// <summary>
	    /// Extra time accumulates until the next Initialize and survives the end of a fever. It
	    /// does not extend a running fever, only the time taken by the next ApplyFeverMode.
	    /// </summary>
	    public void AddFeverModeTime(float addTime)
	    {
	        this.addFeverModeTime += addTime;
	        
	        if(this.onAddFeverModeTime != null)
	        {
	            this.onAddFeverModeTime(addTime);
	        }
	    }
	    
	    public void ApplyFeverMode()
	    {
	        // Has no effect unless the gauge is full, so calling it early or twice changes
	        // nothing.
	        if(this.feverStatus != FeverStatus.FeverEnable)
	        {
	            return;
	        }
	        
	        TLog.Log (new string[]{ "FeverMode> start fever mode."} );
	        this.feverStatus = FeverStatus.FeverMode;
	        this.leftFeverTime = this.FeverModeTime;
	        
	        if(this.onFeverModeStart != null)
	        {
	            this.onFeverModeStart();
	        }
	        
	        if(this.onFeverModeLeftTime != null)
	        {
	            this.onFeverModeLeftTime(this.leftFeverTime);
	        }
	    }
	    
	    public bool HasBonusScore(BlockItem.ItemType itemType)
	    {
	        return this.feverModeData.GetItemScore(itemType) > 0;
	    }
	    
	    private void Update()
	    {
	        if(this.feverStatus != FeverStatus.FeverMode)
	        {
	            return;
	        }
	        
	        // The remaining-time event receives the last value, which may be slightly negative,
	        // before the end event fires.
	        this.leftFeverTime -= Time.deltaTime;
	        
	        if(this.onFeverModeLeftTime != null)
	        {
	            this.onFeverModeLeftTime(this.leftFeverTime);
	        }
	        
	        if(this.leftFeverTime <= 0)
	        {
	            TLog.Log (new string[]{ "FeverMode> end of fever mode."} );
	            this.feverStatus = FeverStatus.Normal;
	            this.feverScore = 0;
	            
	            if(this.onFeverModeEnd != null)
	            {
	                this.onFeverModeEnd();
	            }
	        }
	    }
	    
	    private void AddFeverScore(int addScore)
	    {
	        this.feverScore += addScore;
	        
	        if(this.onFeverModeScore != null)
	        {
	            this.onFeverModeScore(this.feverScore);
	        }
	
	        // Any call at or past the threshold re-enters FeverEnable; OnRemoveBlocks stops
	        // calling once the state leaves Normal, so this happens once per round.
	        if (this.feverScore >= this.feverModeData.GetFeverScore())
	        {
	            this.feverStatus = FeverStatus.FeverEnable;

	            TLog.Log (new string[]{ "FeverMode> fever enable."} );
	            if (this.onFeverModeEnable != null) {
	                this.onFeverModeEnable ();
	            }
	        }
	    }
	    
	    /// <summary>
	    /// If GetComboScore returns 5 with isCombo true and the item scores 3, 8 is added. With
	    /// isCombo false, only the item's 3 is added and the combo score is dropped.
	    /// </summary>
	    private void OnRemoveBlocks(Block firstBlock, int comboCount, BlockItem.ItemType itemType)
	    {
	        if(this.feverStatus != FeverStatus.Normal)
	        {
	            return;
	        }
	        
	        var isCombo = false;
	        var addScore = this.feverModeData.GetComboScore(comboCount, out isCombo);
	        
	        if(itemType != BlockItem.ItemType.NONE)
	        {
	            var itemScore = this.feverModeData.GetItemScore(itemType);
	            if(isCombo)
	            {
	                addScore += itemScore;
	            }
	            else
	            {
	                addScore = itemScore;
	            }
	        }
	        
	        this.AddFeverScore(addScore);
	    }
	    
	    private FeverModeData feverModeData;
	    private FeverStatus feverStatus;
	    private int feverScore;
	    private float leftFeverTime;// sec
	    private float addFeverModeTime;
	    
	    enum FeverStatus
	    {
	        Normal,
	        FeverEnable,
	        FeverMode,
	    }
	}
}

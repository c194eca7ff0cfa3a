/*
 * Acts as the single entry point to the board: on Awake it moves itself to the scene root and
 * creates three helper singletons on its own GameObject. Initialize then stores seven game manager
 * references, which the read-only properties hand out to other code; they return null until
 * Initialize has run. Extra controllers are created through SingletonGameobject.Create, and a list
 * of MonoBehaviours can be queried or pruned by type.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BoardController : SingletonGameobject<BoardController>
{
    /// <summary>
    /// These references are written only by Initialize and never reset here, so calling Initialize
    /// again replaces all seven at once.
    /// </summary>
    private Zenletia.Game.GameManager gameManager;
    private Zenletia.Game.GameLogic logicManager;
    private Zenletia.Game.GridItem gridManager;
    private Zenletia.Game.TimeManager timeManager;
    private Zenletia.Game.BossGameManager bossGameManager;
    private Zenletia.Game.BossTimeManager bossTimeManager;
    private Zenletia.Game.GrandPrixTimeManager grandPrixTimeManager;

    List<MonoBehaviour> childControllers = new List<MonoBehaviour>();

    /// <summary>
    /// Assigning transform.parent keeps the world position, so the board stays where it was while
    /// becoming a root object.
    /// </summary>
    private void Awake()
    {
        // remove from parent
        this.transform.parent = null;

        // add sub controller to only me
        SingletonGameobject<SceneAtlasManager>.Create(gameObject);
        // These helpers are added on objects of their own under this GameObject, so they share the board's lifetime.
        SingletonGameobject<MagicMissileController>.Create(gameObject);
        SingletonGameobject<IngameSkillController>.Create(gameObject);
    }

    /// <summary>
    /// No argument is checked, so a null passed here is later returned as-is by the matching
    /// property.
    /// </summary>
    public void Initialize(Zenletia.Game.GameManager gameManager,
    Zenletia.Game.GameLogic logicManager, Zenletia.Game.GridItem gridManager,
    Zenletia.Game.TimeManager timeManager, Zenletia.Game.BossGameManager bossGameManager,
    Zenletia.Game.BossTimeManager bossTimeManager, Zenletia.Game.GrandPrixTimeManager grandPrixTimeManager)
    {
        this.gameManager = gameManager;
        this.logicManager = logicManager;
        this.gridManager = gridManager;
        this.timeManager = timeManager;
        this.bossGameManager = bossGameManager;
        this.bossTimeManager = bossTimeManager;
        this.grandPrixTimeManager = grandPrixTimeManager;
    }

    /// <summary>GameManager</summary>
    public Zenletia.Game.GameManager GameManager { get { return this.gameManager; } }

    /// <summary>LogicManager</summary>
    public Zenletia.Game.GameLogic LogicManager { get { return this.logicManager; } }

    /// <summary>GridManager</summary>
    public Zenletia.Game.GridItem GridManager { get { return this.gridManager; } }

    /// <summary>TimeManager</summary>
    public Zenletia.Game.TimeManager TimeManager { get { return this.timeManager; } }

    /// <summary>BossGameManager</summary>
    public Zenletia.Game.BossGameManager BossGameManager { get { return this.bossGameManager; } }

    /// <summary>BossTimeManager</summary>
    public Zenletia.Game.BossTimeManager BossTimeManager { get { return this.bossTimeManager; } }

    /// <summary>GrandPrixTimeManager</summary>
    public Zenletia.Game.GrandPrixTimeManager GrandPrixTimeManager { get { return this.grandPrixTimeManager; } }

    /// <summary>
    /// The new controller is added on an object of its own under the board. It is not added to
    /// childControllers, so HasChildController does not see it.
    /// </summary>
    public T CreateChildController<T>() where T : SingletonGameobject<T>
    {
        // Create is handed this board's GameObject, the same way Awake creates its three helpers.
        return SingletonGameobject<T>.Create(this.gameObject);
    }

    public bool HasChildController<T>()
        where T : SingletonGameobject<T>
    {
        if(this.childControllers != null)
        {
            // Find returns null when nothing matches, so this is true if any entry is a T or a
            // subclass of T.
            return (this.childControllers.Find((m) => m is T) != null);
        }
        return false;
    }

    public void RemoveChildController<T>()
        where T : SingletonGameobject<T>
    {
        if(this.childControllers != null)
        {
            // Entries are only dropped from the list; the components themselves are not destroyed.
            this.childControllers.RemoveAll((m) => m is T);
        }
    }
}

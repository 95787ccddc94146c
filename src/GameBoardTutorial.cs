/*
 * Runs a small local simulation of the cell game for the tutorial, on top of GameBoardBase. Each
 * object's simulated state is a CellPhysicsData keyed by object id and stored beside its
 * controller. Update moves those positions using joystick velocity, decaying inertia, and
 * repulsion or attraction inside each actor, then clamps them to the borders, eases the transforms
 * toward them and runs CheckCollision. Collisions are dispatched by type pairing to handlers that
 * transfer mass, split cells or viruses and remove the losers; the handlers report removals
 * through out flags. Public Action fields let tutorial steps react to these events.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GameBoardTutorial : MonoBehaviour
{
	/// <summary>
	/// The simulated state of one object. position is the authoritative location, and the transform
	/// only eases toward it. Because this is a class, the fields are changed in place through
	/// dictionary lookups.
	/// </summary>
	public class CellPhysicsData
	{
		public float inertiaVelocity = 0f;
		public float inertiaAcceleration = 0f;
		public float repulsionVelocity = 0f;
		public float repulsionAcceleration = 0f;
		public float attractionVelocity = 0f;
		public float attractionAcceleration = 0f;

		public Vector2 velocity = Vector2.zero;
		public Vector2 acceleration = Vector2.zero;	

		public Vector2 position = Vector2.zero;

		public Vector2 inertiaNormal = Vector2.zero;
		public Vector2 repulsionNormal = Vector2.zero;
		public Vector2 attractionNormal = Vector2.zero;
	}

	Dictionary<int, BacteriaActor> actorCache = new Dictionary<int, BacteriaActor>(); //Кеширует игроков, индекс - это id игрока, значение - BacteriaActor

	/// <summary>
	/// These two maps share ObjectId keys. AddPhysics, ClearPhysics and ClearScene change both
	/// together, and Update and CheckCollision look up one using keys from the other.
	/// </summary>
	Dictionary<int, CellPhysicsData> physicsData = new Dictionary<int, CellPhysicsData>();
	Dictionary<int, CellController> physicsCache = new Dictionary<int, CellController>();

	/// <summary>
	/// Food gets no physics entry, so it never enters CheckCollision; it leaves through
	/// ObjectEater's event instead.
	/// </summary>
	Dictionary<int, Food> foodCache = new Dictionary<int, Food>();

	public class SkinObject
	{
		public Skin skin;
		public int materialId;
		public Color32 color = Color.white;
	}

	/// <summary>
	/// Builds a new SkinObject on every read, so a caller can change the returned one without
	/// affecting later reads.
	/// </summary>
	public SkinObject meDefaultSkin
	{
		get
		{
			SkinObject dSkin = new SkinObject();
			dSkin.skin = Skin.Default;
			dSkin.color = new Color32(0xFF, 0x73, 0x73, 0xFF);
			dSkin.materialId = 2;
			return dSkin;
		}
	}

	public SkinObject actorDefaultSkin
	{
		get
		{
			SkinObject dSkin = new SkinObject();
			dSkin.skin = Skin.Default;
			dSkin.color = new Color32(0xFA, 0xFF, 0x73, 0xFF);
			dSkin.materialId = 0;
			return dSkin;
		}
	}
	
	public Action JoystickMoveHandler = ()=>{}; //Обработка событий игровых

	
	/// <summary>
	/// Each handler starts as an empty lambda, so it can be invoked without a null check. Assigning
	/// null would make those invocations throw.
	/// </summary>
	public Action TutorialStopHandler = ()=>{};
	public Action<VirusController, VirusController> VirusSplitHandler = (VirusController a, VirusController b)=>{};
	public Action<PlayerController, VirusController> PlayerVirusCollisionHandler = (PlayerController a, VirusController b)=>{};
	public Action<PlayerController> EatMassHandler = (PlayerController a)=>{};
	public Action<PlayerController, PlayerController> EatPlayerHandler = (PlayerController a, PlayerController b)=>{};

	private bool handleCameraByActorFlag = true;
	private bool touchManagerDoubleClickFlag = true;

	/// <summary>
	/// Lets Update zero the player's velocities once when the joystick is released, rather than
	/// every frame.
	/// </summary>
	private bool stopActionFlag = false;
	
	public bool EnableMoving = true;
	public bool EnableVirusBlow = true;

	private GameBoardBase gameBoardBase;

	/// <summary>
	/// Static and pre-incremented, so ids start at 1 and carry across instances. Objects, owners
	/// and food all draw from this one counter.
	/// </summary>
	private static int idCounter = 0;

	private static GameBoardTutorial _instance = null;

	public static GameBoardTutorial Instance
	{
		get {
			return _instance;
		}
	}

	private int _overlayLayerId = 0;

	public int defSortingOrder
	{
		get { return 0; }
	}

	public int topSortingOrder
	{
		get { return 11; }
	}

	public int overlayLayerId
	{
		get { return _overlayLayerId; }
	}

	public BacteriaActor Me
	{   //Уже известный вам Actor, которым управляем мы
		get {
			return selfActor;
		}
	}

	public bool EnableHandleCameraByActor
	{
		get { return handleCameraByActorFlag; }
		set { handleCameraByActorFlag = value; }
	}
	
	public bool EnableTouchManagerDoubleClick
	{
		get { return touchManagerDoubleClickFlag; }
		set { touchManagerDoubleClickFlag = value; }
	}

	/// <summary>
	/// Returns the live value collection, which changes as objects are made or removed.
	/// </summary>
	public ICollection<CellController> GetAllCellControllers()
	{
		return physicsCache.Values;
	}

	private static int GetNextId()
	{
		return ++idCounter;
	}

	void Awake()
	{
		_instance = this;
		_overlayLayerId = LayerMask.NameToLayer("TutorialOverlay");
	}

	public Camera cameraOverlay;

	/// <summary>
	/// Relies on GameBoardBase.Instance being set in its Awake, which Unity runs before any Start.
	/// Free undoes every subscription made here.
	/// </summary>
	void Start ()
	{
		gameBoardBase = GameBoardBase.Instance;
		
		gameBoardBase.SetBoardSize(200);

		cameraOverlay.gameObject.SetActive(true);
		
		GameStartPanel.Instance.gameObject.SetActive(false);
		GameStartPanel.Instance.ShowBattleControls();
		
		ChatWindow.instance.gameObject.SetActive(false);

		
		ObjectEater.Instance.EatObjectHandler += OnEatObject;

		TouchManager.Instance.OnDoubleClickShoot += OnDoubleClickShoot;
		TouchManager.Instance.OnDoubleClickSplit += OnDoubleClickSplit;

		SplitButton.Instance.ModeSwitchHandler += OnSplitButtonClick;

	}

	/// <summary>
	/// Must mirror the subscriptions made in Start; Update calls it once when stopping.
	/// </summary>
	public void Free()
	{
		ObjectEater.Instance.EatObjectHandler -= OnEatObject;
		
		TouchManager.Instance.OnDoubleClickShoot -= OnDoubleClickShoot;
		TouchManager.Instance.OnDoubleClickSplit -= OnDoubleClickSplit;

		SplitButton.Instance.ModeSwitchHandler -= OnSplitButtonClick;
	}


	private void OnDoubleClickShoot(Vector2 worldPoint)
	{
		// Both double-click handlers do nothing while EnableTouchManagerDoubleClick is false.
		if(!touchManagerDoubleClickFlag)
			return;
		
		OnShoot(worldPoint);
	}
	
	private void OnDoubleClickSplit(Vector2 worldPoint)
	{
		if(!touchManagerDoubleClickFlag)
			return;
		
		OnSplit(worldPoint);
	}
	
	public void OnSplit(Vector2 worldPoint) //e. split bacteria
	{
		Split(worldPoint);
	}

	public void OnShoot(Vector2 worldPoint) //e. shoot
	{
		ShootMass(worldPoint);
	}
	
	private void OnSplitButtonClick() {
	}
	
	public Vector3 meSpawnPoint = new Vector3(-60, 30, 0);
	public Vector3 virSpawnPoint = new Vector3(60, -60, 0);
	public Vector3 foodSpawnPoint = new Vector3(50, 40, 0);
	public Vector3 massSpawnPoint = new Vector3(7, 50, 0);
	public Vector3 foodSpawnPoint2 = new Vector3(90, 20, 0);
	public Vector3 massSpawnPoint2 = new Vector3(100, -40, 0);
	public Vector3 p2SpawnPoint = new Vector3(-20, 60, 0);
	public Vector3 p2SpawnPoint2 = new Vector3(100, 0, 0);

	/// <summary>
	/// Afterwards selfActor is null, so Update skips steering and camera following until MakeMe
	/// runs again.
	/// </summary>
	public void ClearScene() //Подчищаем все, развертывая объекты в пулинг, удаляем ссылки на них и обнуляем actor
	{
		foreach(var v in foodCache.Values)
		{            
			v.DestroyBy(v.transform.position, true);
		}
		
		foodCache.Clear();
		
		foreach(var c in physicsCache.Values)
		{
			c.HideAndDestroy(true);
		}
		
		physicsCache.Clear();
		physicsData.Clear();
		
		actorCache.Clear();
		selfActor = null;
	}


	/// <summary>
	/// Clears each part's physics before hiding it, so the cells leave the simulation and the
	/// collision pass. The actor object itself is left unchanged.
	/// </summary>
	public void DestroyActor(BacteriaActor actor)
	{
		int ownerId = actor.GetId();
		foreach(CellController part in actor.Parts)
		{
			ClearPhysics(part );
			part.HideAndDestroy();
		}
		
		actorCache.Remove(ownerId);
	}
	
	private void Split(Vector3 worldPoint)
	{
		Split(selfActor, worldPoint);
	}

	public void Split(BacteriaActor actor, Vector3 worldPoint) //дробление скоплений клеток
	{
		// Copied because AddCell below grows actor.Parts, and enumerating a collection while it
		// changes would throw.
		List<CellController> cells = new List<CellController>(actor.Parts);

		foreach(CellController item in cells)
		{
			if(item.Mass < 25)
			{
				return;
			}
			
			CellPhysicsData itemInfo = physicsData[item.ObjectId];
			
			Vector2 shootDir = new Vector2(worldPoint.x, worldPoint.y) - itemInfo.position;
			shootDir = shootDir.normalized;
			
			// Integer halving: 50 gives two cells of 25, and 51 also gives two cells of 25.
			int divMass = item.Mass / 2;
			item.SetMass(divMass);
			
			// The original recoils away from the target at speed 8, losing 5 per simulated second
			// (about 1.6 s). The new cell flies toward the target at 12, losing 4 (about 3 s).
			itemInfo.inertiaNormal = -shootDir;
			itemInfo.inertiaAcceleration = 5f;
			itemInfo.inertiaVelocity = 8f;
			
			// The casts require every part of the actor to be a PlayerController.
			PlayerController newCell = MakeCell(divMass, itemInfo.position, ((PlayerController)item).GetMaterial());
			// MakeCell gave the new cell a fresh owner id. Copying the parent's id makes
			// CheckCollision skip pairs between them and matches the actor the cell joins.
			newCell.OwnerId = ((PlayerController)item).OwnerId;

			CellPhysicsData newCellInfo = physicsData[newCell.ObjectId];
			newCellInfo.inertiaNormal = shootDir;
			newCellInfo.inertiaAcceleration = 4f;
			newCellInfo.inertiaVelocity = 12f;
			
			actor.AddCell(newCell);
		}
	}

	private void ShootMass(Vector3 worldPoint)
	{
		ShootMass(selfActor, worldPoint);	
	}

	/// <summary>
	/// Returns the pieces created so the caller can track them. Parts at 35 mass or below emit
	/// nothing, so the list may be empty.
	/// </summary>
	public List<MassController> ShootMass(BacteriaActor actor, Vector3 worldPoint)
	{
		List<MassController> list = new List<MassController>();
		
		foreach(CellController item in actor.Parts)
		{
			CellPhysicsData itemInfo = physicsData[item.ObjectId];
			
			Vector2 shootDir = new Vector2(worldPoint.x, worldPoint.y) - itemInfo.position;
			shootDir = shootDir.normalized;

			int shootNum = 15;
			int shootMinMass = 35;
			
			if(item.Mass > shootMinMass)
			{//Мы стреляем
				// A cell of 40 drops to 25 and emits a piece of 15.
				item.AddMass(-shootNum);

				// Spawned touching the rim from outside in the aim direction so the shooter does not
				// eat it back at once.
				MassController newCell = MakeMass(shootNum, itemInfo.position + shootDir * (item.GetRadius() + Mathf.Sqrt(shootNum / Mathf.PI)), MassSkin.Default, item.GetMaterial().color);
				
				CellPhysicsData newCellInfo = physicsData[newCell.ObjectId];
				newCellInfo.inertiaNormal = shootDir;
				
				// The piece starts at speed 15–18 and loses 5–5.5 per simulated second, so it
				// slides for roughly three seconds.
				newCellInfo.inertiaAcceleration = 5f + 0.5f * UnityEngine.Random.value;
				
				newCellInfo.inertiaVelocity = 15f + 3f * UnityEngine.Random.value;
				
				list.Add(newCell);
			}
		}
		
		return list;
	}

	/// <summary>
	/// Each food adds 5 mass. The food is dropped from foodCache before it is destroyed.
	/// </summary>
	private void OnEatObject(CellController cell, Food food) //объекты съедаем еду.
	{
		cell.AddMass(5);
		
		foodCache.Remove(food.FoodId);
		food.DestroyBy(cell.transform.position);

		((PlayerController)cell).ShowMass(true);
	}

	/// <summary>
	/// The out flags tell CheckCollision which argument is gone; here it is the second one, the
	/// mass. The mass's physics is cleared first so the simulation stops moving it.
	/// </summary>
	private void OnMassCollision(PlayerController cell, MassController massObj, out bool v1, out bool v2)
	{
		ClearPhysics(massObj);

		cell.AddMass(massObj.Mass);
		massObj.HideAndDestroy();
		
		v1 = false; // исчезает масса
		v2 = true; // активна клетка

		EatMassHandler(cell);
	}

	private void ClearPhysics(CellController cell)
	{
		physicsData.Remove(cell.ObjectId);
		physicsCache.Remove(cell.ObjectId);
	}
	
	private void AddPhysics(CellController controller, CellPhysicsData phys) 
	{
		physicsData.Add(controller.ObjectId, phys);
		physicsCache.Add(controller.ObjectId, controller);
	}


	/// <summary>
	/// Below the mass threshold, or with EnableVirusBlow off, nothing happens and neither object is
	/// flagged.
	/// </summary>
	private void OnVirusCollision(PlayerController cell, VirusController virusObj, out bool v1, out bool v2)
	{
		v1 = false;
		v2 = false;
		
		if(!EnableVirusBlow) {
			return;
		}
		
		if(cell.Mass > 150)
		{            
			CellPhysicsData cInfo = physicsData[cell.ObjectId];
			CellPhysicsData vInfo = physicsData[virusObj.ObjectId];
			
			Vector2 v = vInfo.position - cInfo.position; 
			v = v.Rotate(90);
			v = v.normalized;
			
			int numCellsInVirus = 5;
			// The cell becomes five equal pieces. A cell of 200 keeps 40 and spawns four more of
			// 40; a cell of 151 gives five of 30.
			int newMass = cell.Mass / numCellsInVirus;
			cell.SetMass(newMass);
			
			// Every piece, the original included, gets a random direction. The new pieces get
			// slightly higher and varied speeds.
			cInfo.inertiaNormal = v.Rotate(UnityEngine.Random.value * 360);
			cInfo.inertiaAcceleration = 5f;
			cInfo.inertiaVelocity = 8f;
			
			// The cell's owner must be registered in actorCache through MakeActor, or this lookup
			// throws.
			BacteriaActor act = actorCache[cell.OwnerId];
			for(int i = 1; i < numCellsInVirus; i++)
			{                
				PlayerController pCell = MakeCell(newMass, cInfo.position, cell.GetMaterial());
				
				pCell.OwnerId = cell.OwnerId;
				
				CellPhysicsData pCellInfo = physicsData[pCell.ObjectId];
				pCellInfo.inertiaNormal = v.Rotate(UnityEngine.Random.value * 360);
				pCellInfo.inertiaAcceleration = 5f + UnityEngine.Random.value * 1.5f;
				pCellInfo.inertiaVelocity = 8f + UnityEngine.Random.value * 2.5f;
				
				act.AddCell(pCell);
			}
			
			// Fired while the virus still has its physics entry, before it is removed below.
			PlayerVirusCollisionHandler(cell, virusObj);
			
			ClearPhysics(virusObj);
			virusObj.HideAndDestroy();
			
			v1 = false;
			v2 = true;
		}
	}

	/// <summary>
	/// The eaten cell leaves its owner's actor and both physics maps before being hidden, so its
	/// owner must be in actorCache.
	/// </summary>
	private void DoNomNom(PlayerController cell, PlayerController food) //обработка восешницы игрока
	{
		cell.AddMass(food.Mass);
		BacteriaActor act = actorCache[food.OwnerId];
		
		act.RemoveCell(food); //просто игрока обновляем
		ClearPhysics(food);
		food.HideAndDestroy();

		EatPlayerHandler(cell, food);
	}

	/// <summary>
	/// Equal masses leave both cells untouched and unflagged.
	/// </summary>
	private void OnPlayerCollision(PlayerController cell1, PlayerController cell2, out bool v1, out bool v2)
	{
		v1 = false;
		v2 = false;
		
		if(cell1.Mass > cell2.Mass)
		{
			DoNomNom(cell1, cell2);
			v1 = false;
			v2 = true;
		}
		else if(cell2.Mass > cell1.Mass)
		{
			DoNomNom(cell2, cell1);
			v1 = true;
			v2 = false;
		}
	}

	/// <summary>
	/// The virus absorbs the mass, and the mass is always flagged as removed. At 150 or more the
	/// virus halves: 150 keeps 75 and spawns 75; 151 keeps 76 and spawns 75.
	/// </summary>
	private void OnVirusMassCollision(VirusController virusObj, MassController massObj, out bool v1, out bool v2)
	{
		virusObj.AddMass(massObj.Mass);
		
		v1 = false;
		v2 = true;

		if(virusObj.Mass >= 150)
		{
			CellPhysicsData mInfo = physicsData[massObj.ObjectId];
			CellPhysicsData virInfo = physicsData[virusObj.ObjectId];

			int newVirusMass = virusObj.Mass / 2;
			virusObj.AddMass(-newVirusMass);
			VirusController newVirus = MakeVirus(newVirusMass, virInfo.position);

			CellPhysicsData nvInfo = physicsData[newVirus.ObjectId];
			// The new virus travels along the fed mass's inertia direction, turned by a random
			// amount from -15 to 15. Where the mass was shot therefore steers the split.
			nvInfo.inertiaNormal = mInfo.inertiaNormal.Rotate(-15 + 30 * UnityEngine.Random.value);
			nvInfo.inertiaAcceleration = 5f + 0.5f * UnityEngine.Random.value;
			nvInfo.inertiaVelocity = 15f + 3f * UnityEngine.Random.value;

			VirusSplitHandler(virusObj, newVirus);
		}
		
		// This must come after the split block, which reads the mass's physics entry; that entry
		// is gone once it is cleared.
		ClearPhysics(massObj);
		massObj.HideAndDestroy();
	}

	
	/// <summary>
	/// Normalises argument order so each handler gets its typed pair. In the reversed cases the out
	/// arguments are swapped, so v1 and v2 still refer to cell1 and cell2. Pairings not listed,
	/// such as mass with mass or virus with virus, flag nothing.
	/// </summary>
	private void OnCollision(CellController cell1, CellController cell2, out bool v1, out bool v2) //Обработка коллизий
	{
		if(cell1 is PlayerController && cell2 is MassController)
		{
			OnMassCollision((PlayerController)cell1, (MassController)cell2, out v1, out v2);
		}
		else if(cell2 is PlayerController && cell1 is MassController)
		{
			OnMassCollision((PlayerController)cell2, (MassController)cell1, out v2, out v1);
		}
		else if(cell1 is PlayerController && cell2 is VirusController)
		{
			OnVirusCollision((PlayerController)cell1, (VirusController)cell2, out v1, out v2);
		}
		else if(cell2 is PlayerController && cell1 is VirusController)
		{
			OnVirusCollision((PlayerController)cell2, (VirusController)cell1, out v2, out v1);
		}
		else if(cell1 is PlayerController && cell2 is PlayerController)
		{
			OnPlayerCollision((PlayerController)cell1, (PlayerController)cell2, out v1, out v2);
		}
		else if(cell1 is MassController && cell2 is VirusController)
		{
			OnVirusMassCollision((VirusController)cell2, (MassController)cell1, out v2, out v1);
		}
		else if(cell2 is MassController && cell1 is VirusController)
		{
			OnVirusMassCollision((VirusController)cell1, (MassController)cell2, out v1, out v2);
		}
		else
		{
			v1 = false;
			v2 = false;
		}
	}

	//Создание итемов

	public VirusController MakeVirus(int mass, Vector2 pos)
	{
		// Each Make method takes an object from Spawner, gives it a fresh id and registers physics
		// at the spawn point. The next Update then moves the object and checks it for collisions.
		int newId = GetNextId();
		GameObject vGO = Spawner.Spawn(Spawner.Type.Virus);
		vGO.transform.position = pos;

		VirusController virusObj = vGO.GetComponent<VirusController>();
		virusObj.Init(newId, mass);

		CellPhysicsData phys = new CellPhysicsData();
		phys.position = pos;

		AddPhysics(virusObj, phys);

		return virusObj;
	}

	/// <summary>
	/// Food gets an id and a foodCache entry but no physics.
	/// </summary>
	public Food MakeFood(Vector2 pos) //Тоже, стандартное
	{
		int newId = GetNextId();
		GameObject foodGO = Spawner.Spawn(Spawner.Type.Food);
		foodGO.transform.position = pos;

		Food food = foodGO.GetComponent<Food>();
		food.Setup();
		food.FoodId = newId;
		food.enabled = true;

		foodCache.Add(food.FoodId, food);

		return food;
	}

	public MassController MakeMass(int mass, Vector2 pos)
	{
		return MakeMass(mass, pos, MassSkin.Default, Color.white);
	}

	public MassController MakeMass(int mass, Vector2 pos, MassSkin skin, Color32 color)
	{
		int newId = GetNextId();
		GameObject massGO = Spawner.Spawn(Spawner.Type.Mass);
		massGO.transform.position = pos;

		MassController massObj = massGO.GetComponent<MassController>();
		massObj.Init(newId, mass);
		// Throws if GameBoardBase has no material for this skin. The colour tint is applied only
		// for the Default skin.
		massObj.SetMaterial(gameBoardBase.massMaterialsCached[skin]);

		if(skin == MassSkin.Default)
		{
			massObj.SetNeutralMassColor(color);
		}

		CellPhysicsData phys = new CellPhysicsData();
		phys.position = pos;
		AddPhysics(massObj, phys);

		return massObj;
	}


	public PlayerController MakeCell(int mass, Vector2 pos, GameBoardTutorial.SkinObject skin)
	{
		Material mat = SkinsManager.GetMaterial((int)skin.skin, skin.materialId, skin.color);
		return MakeCell(mass, pos, mat);
	}

	public PlayerController MakeCell(int mass, Vector2 pos, Material mat)
	{
		GameObject cellGO = Spawner.Spawn(Spawner.Type.Cell);
		cellGO.transform.position = pos;

		PlayerController cell = cellGO.GetComponent<PlayerController>();

		// Draws two ids, one for the object and one as a fresh owner, so a lone cell is its own
		// owner until a caller changes OwnerId. The cell is not added to actorCache here.
		int newId = GetNextId();
		int newOwnerId = GetNextId();
		cell.Init(newId, newOwnerId, mass);

		cell.SetMaterial(mat);
		cell.SetNick(null, Color.white);

		CellPhysicsData phys = new CellPhysicsData();
		phys.position = pos;
		AddPhysics(cell, phys);

		return cell;
	}
		
	private BacteriaActor selfActor;
		
	public BacteriaActor MakeMe(int mass, Vector3 pos)
	{
		// Also records the actor as selfActor, which Update steers and follows with the camera.
		selfActor = MakeActor(mass, pos, meDefaultSkin);
		return selfActor;
	}

	public BacteriaActor MakeActor(int mass, Vector3 pos, SkinObject skin)
	{
		PlayerController cell = MakeCell(mass, pos, skin);

		BacteriaActor act = new BacteriaActor();
		act.AddCell(cell);
		
		// Dictionary.Add throws on a repeated owner id; the fresh owner id from MakeCell keeps the
		// key new.
		actorCache.Add(cell.OwnerId, act);

		return act;
	}

	/// <summary>
	/// Recomputes each frame how the cells of one actor push apart when overlapping and pull
	/// together when separated. Update then applies one of the two forces.
	/// </summary>
	private void UpdatePlayerPhysics(BacteriaActor actor)
	{
		//Дроби
		foreach(var item in actor.Parts)
		{
			CellPhysicsData itemInfo = physicsData[item.ObjectId];
			itemInfo.repulsionNormal = Vector2.zero;
			itemInfo.repulsionVelocity = 0;
			itemInfo.repulsionAcceleration = 0;
		}

		foreach(var item in actor.Parts)
		{
			float itemRadius = item.GetRadius();
			
			CellPhysicsData itemInfo = physicsData[item.ObjectId];
			
			// Every ordered pair is visited, including each cell with itself. A cell's zero offset
			// from itself normalises to zero and adds nothing. Each distinct pair therefore
			// contributes twice, symmetrically.
			foreach(var item2 in actor.Parts)
			{
				float item2Radius = item2.GetRadius();

				CellPhysicsData item2Info = physicsData[item2.ObjectId];

				// With radii 5 and 5, centres 8 apart give 0.8, which is under 0.9, so both cells
				// push away.
				Vector2 srcPush = itemInfo.position - item2Info.position;
				
				if(srcPush.magnitude / (itemRadius + item2Radius) < 0.9f) //допустим, на 10% (0.9f) расстояния 2 клеток
				{
					itemInfo.repulsionNormal += srcPush.normalized;
					item2Info.repulsionNormal += -srcPush.normalized;
				}
			}
		}
		
		// The summed directions are normalised, so repulsion moves at a fixed 1.5 however many
		// neighbours push.
		foreach(var item in actor.Parts)
		{
			CellPhysicsData itemInfo = physicsData[item.ObjectId];
			if(itemInfo.repulsionNormal != Vector2.zero) {
				itemInfo.repulsionNormal = itemInfo.repulsionNormal.normalized;
				itemInfo.repulsionVelocity = 1.5f;
				itemInfo.repulsionAcceleration = 0;
			}
		}

		//Притягивания
		foreach(var item in actor.Parts)
		{
			CellPhysicsData itemInfo = physicsData[item.ObjectId];
			itemInfo.attractionNormal = Vector2.zero;
			itemInfo.attractionVelocity = 0;
			itemInfo.attractionAcceleration = 0;
		}
		
		foreach(var item in actor.Parts)
		{
			float itemRadius = item.GetRadius();
			
			CellPhysicsData itemInfo = physicsData[item.ObjectId];
			
			foreach(var item2 in actor.Parts)
			{
				float item2Radius = item2.GetRadius();
				
				CellPhysicsData item2Info = physicsData[item2.ObjectId];
				
				Vector2 srcPush = itemInfo.position - item2Info.position;
				
				// Radii 5 and 5 at distance 12 give 1.2, which is above 1.1, so both cells are
				// pulled together at a fixed 0.5. Between 0.9 and 1.1 neither force applies.
				if(srcPush.magnitude / (itemRadius + item2Radius) > 1.1f)
				{
					itemInfo.attractionNormal += -srcPush.normalized;
					item2Info.attractionNormal += srcPush.normalized;
				}
			}
		}
		
		foreach(var item in actor.Parts)
		{
			CellPhysicsData itemInfo = physicsData[item.ObjectId];
			if(itemInfo.attractionNormal != Vector2.zero) {
				itemInfo.attractionNormal = itemInfo.attractionNormal.normalized;
				itemInfo.attractionVelocity = 0.5f;
				itemInfo.attractionAcceleration = 0;
			}
		}
	}

	private void HandleCamera()
	{
		// The overlay camera copies the battle camera each frame so that overlay objects line up
		// with the board.
		cameraOverlay.orthographicSize = gameBoardBase.battleCamera.orthographicSize;
		cameraOverlay.transform.position = gameBoardBase.battleCamera.transform.position;
	}

	private bool stopFlag = false;
	public void StopTutorial()
	{
		// Only sets a flag; the teardown runs at the start of the next Update.
		stopFlag = true;
	}

	void Update()
	{
		if(stopFlag)
		{
			// Runs ClearScene, then Free, then deactivation, then TutorialStopHandler, so the
			// handler sees an empty board with its events detached.
			ClearScene();
			Free();

			gameObject.SetActive(false);

			TutorialStopHandler();

			return;
		}

		if(selfActor != null)
		{
			if(handleCameraByActorFlag)
			{
				gameBoardBase.HandleCameraByActor(selfActor);
			}

			if(EnableMoving && GameBoardBase.GetCursorNormal() != Vector2.zero)
			{
				JoystickMoveHandler();

				stopActionFlag = false;

				foreach(var item in selfActor.Parts)
				{
					float speed = 5f;
					// Every part gets the same velocity: the joystick normal scaled by 5.
					Vector2 direction = GameBoardBase.GetCursorNormal() * speed;
					
					CellPhysicsData itemInfo = physicsData[item.ObjectId];
					itemInfo.velocity = direction;
				}
			}
			else if(!stopActionFlag)
			{
				stopActionFlag = true;

				foreach(var item in selfActor.Parts)
				{
					CellPhysicsData itemInfo = physicsData[item.ObjectId];
					itemInfo.velocity = Vector2.zero;
				}
			}
		}

		HandleCamera();

		foreach(BacteriaActor actor in actorCache.Values)
		{
			UpdatePlayerPhysics(actor);
		}

		// Each Update advances by the fixed timestep rather than the frame time, so simulated
		// motion per rendered frame is constant.
		float dt = Time.fixedDeltaTime;
		foreach(var key in physicsData.Keys)
		{
			CellPhysicsData phys = physicsData[key];
			phys.position += phys.velocity * dt;

			// Inertia is reduced first and then applied. With speed 8, deceleration 5 and dt 0.02,
			// it becomes 7.9 and moves 0.158 along inertiaNormal; once it reaches zero it stays
			// there.
			phys.inertiaVelocity -= phys.inertiaAcceleration * dt;
			
			if(phys.inertiaVelocity > 0f)
			{
				phys.position += phys.inertiaNormal * phys.inertiaVelocity * dt;
			}
			else
			{
				phys.inertiaVelocity = 0;
			}
		}

		foreach(var key in physicsData.Keys)
		{
			CellPhysicsData phys = physicsData[key];
			// Repulsion, when present, replaces attraction for this frame. Objects outside any
			// actor have both at zero.
			if(phys.repulsionNormal != Vector2.zero)
			{
				phys.position += phys.repulsionNormal * phys.repulsionVelocity * dt;
			}
			else
			{
				phys.position += phys.attractionNormal * phys.attractionVelocity * dt;
			}
		}

		foreach(CellController cell in physicsCache.Values)
		{
			CellPhysicsData cellInfo = physicsData[cell.ObjectId];
			
			// Each centre stays at least one radius inside the borders, so the whole circle
			// remains on the board.
			cellInfo.position.x = Mathf.Clamp(cellInfo.position.x, gameBoardBase.LeftBorder.transform.position.x + cell.GetRadius(), gameBoardBase.RightBorder.transform.position.x - cell.GetRadius());
			
			cellInfo.position.y = Mathf.Clamp(cellInfo.position.y, gameBoardBase.BottomBorder.transform.position.y + cell.GetRadius(), gameBoardBase.TopBorder.transform.position.y - cell.GetRadius());

			float newX = Mathf.Lerp(cell.transform.position.x, cellInfo.position.x, 0.1f); //Интерполируем позицию клетки
			float newY = Mathf.Lerp(cell.transform.position.y, cellInfo.position.y, 0.1f);
			// Only the transform lags behind; collisions use the simulated positions.
			cell.transform.position = new Vector2(newX, newY);
		}

		CheckCollision();
	}
    
	private void CheckCollision() //В обработке коллизий реализуем вышесказанные вещи
	{
		// Works on a snapshot because handlers add and remove physicsCache entries. Objects
		// created during this pass are first checked on the next frame.
		CellController[] items = new CellController[physicsCache.Count];
		// Holds the snapshot indices already removed this pass, so a removed object takes part in
		// no further collision.
		List<int> removeList = new List<int>(items.Length);
		physicsCache.Values.CopyTo(items, 0);
		
		for(int i = 0; i < items.Length - 1; i++)
		{
			if(removeList.Contains(i))
				continue;

			CellController item = items[i];
			float itemRadius = item.GetRadius();
			
			CellPhysicsData itemInfo = physicsData[item.ObjectId];
			
			for(int j = i + 1; j < items.Length; j++)
			{
				if(removeList.Contains(j))
					continue;
				
				CellController item2 = items[j];
				
				if(item is PlayerController && item2 is PlayerController)
				{   //Если встречаются игроки с одинаковым индексами, то нехер кушать
					PlayerController pc = (PlayerController)item;
					PlayerController pc2 = (PlayerController)item2;
					
					if(pc.OwnerId == pc2.OwnerId)
						continue;
				}
				
				float item2Radius = item2.GetRadius();

				CellPhysicsData item2Info = physicsData[item2.ObjectId];

				Vector2 srcCol = itemInfo.position - item2Info.position;
				// A collision needs real overlap: with radii 5 and 5, the centres must be less
				// than 8 apart.
				if(srcCol.magnitude / (itemRadius + item2Radius) < 0.8f)
				{   //Провека на коллизии
					bool v1, v2;
					OnCollision(item, item2, out v1, out v2); //Если столкнулись, то вызывается ответная коллизия
					
					if(v1) //и вычисление того, билт это объект старта или нет
					{
						// Object i is gone, so its remaining pairs are skipped.
						removeList.Add(i);
						break;
					}
					
					if(v2)
					{
						removeList.Add(j);
					}
				}
			}
		}
	}
}

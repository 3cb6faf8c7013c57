/*
 * Holds one Cookoff stage's settings as a ScriptableObject asset: a user variable def ID, a reward
 * flag, a kitchen tier and lists of customer positions, tip positions and customers. Each
 * CustomerData is serialized inline and gives one customer's spawn time, wait duration, slot
 * index, order items and tutorial data with its paw start and end positions. The list properties
 * return the stored lists themselves, so callers that add or remove items change the data held by
 * the loaded asset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames.Cookoff
{
	public class CookoffStageData : ScriptableObject
	{
		[SerializeField] [RootSelector("UserVar", "UserVarsChartData")] private string _userVarDefID;
		[SerializeField] private bool _hasReward;
		/// <summary>
		/// Range limits the tier to 1 to 10 only in the inspector; code-side the default is 1.
		/// </summary>
		[SerializeField] [Range(1, 10)] private int _kitchenTier = 1;

		[SerializeField] private List<Vector3> _customerPositions = new List<Vector3>();
		[SerializeField] private List<Vector3> _tipPositions = new List<Vector3>();

		[Space(20)]
		[SerializeField] private List<CustomerData> _customers = new List<CustomerData>();

		public int KitchenTier
		{
			get { return _kitchenTier;}
		}

		public List<Vector3> CustomerPositions
		{
			get { return _customerPositions; }
		}

		public List<Vector3> TipPositions
		{
			get { return _tipPositions; }
		}

		public List<CustomerData> Customers
		{
			get { return _customers;  }
		}

		public string UserVarDefID
		{
			get { return _userVarDefID; }
		}

		public bool HasReward
		{
			get { return _hasReward; }
		}
	}

	[System.Serializable]
	public class CustomerData
	{
		[SerializeField] private float _spawnTime;
		[SerializeField] private float _waitDuration;
		[SerializeField] private int _slotIndex;
		[SerializeField] private CookoffTutorialData _tutorialData;

		//each customer can have different tutorial paw start and end positions
		//so we're storing it in the customerData so we can have reference for that when we're serializing them
		[SerializeField] private Vector2 _tutorialPawStartPos;
		[SerializeField] private Vector2 _tutorialPawEndPos;

		[SerializeField] private List<CookoffOrderItem> _orderList = new List<CookoffOrderItem>();

		/// <summary>
		/// SpawnTime and SlotIndex are the only settable values, so code can rewrite when and where
		/// a customer appears after loading; everything else is read-only.
		/// </summary>
		public float SpawnTime
		{
			get { return _spawnTime; }
			set { _spawnTime = value; }
		}

		public float WaitDuration
		{
			get { return _waitDuration; }
		}

		public int SlotIndex
		{
			get { return _slotIndex; }
			set { _slotIndex = value; }
		}

		/// <summary>
		/// Returns the live list, not a copy.
		/// </summary>
		public List<CookoffOrderItem> OrderList
		{
			get { return _orderList; }
		}

		public CookoffTutorialData TutorialData
		{
			get { return _tutorialData; }
		}

		public Vector2 TutorialPawStartPos
		{
			get { return _tutorialPawStartPos; }
		}

		public Vector2 TutorialPawEndPos
		{
			get { return _tutorialPawEndPos; }
		}
	}

}

/*
 * Base of all Cookoff orders. MStart puts _orderName into the label, each subclass decides in
 * MatchesOrder whether an item satisfies the order, and OrderFilled shows orderFilledGroup.
 */
using UnityEngine;

namespace MiniGames.Cookoff
{
	public abstract class CookoffOrder : ManagedBehaviour
	{
		[SerializeField]
		private string _orderName;

		[SerializeField]
		private Texture _texture;

		[SerializeField]
		private UILabel _orderLabel;

		public GameObject orderFilledGroup;

		public Texture OrderTexture
		{
			get
			{
				return _texture;
			}
		}

		public override void MStart()
		{
			base.MStart();
			_orderLabel.text = _orderName;
		}

		public abstract bool MatchesOrder(CookoffDraggableItem inItem);

		public virtual void OrderFilled()
		{
			orderFilledGroup.SetActive(true);
		}
	}
}

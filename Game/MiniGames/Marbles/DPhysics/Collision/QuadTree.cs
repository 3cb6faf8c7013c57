using System.Collections.Generic;
using MiniGames.Marbles.DPhysics.Collections;

namespace MiniGames.Marbles.DPhysics
{
	/// <summary>
	/// Broad phase: bodies sorted by their bounds into quarters of the world, so a query only
	/// looks at the quarters its area touches. A node splits once it holds more than
	/// maxObjects bodies (up to maxLevels deep); a body that does not fit wholly in one quarter
	/// (or lies outside the world) stays in the node above.
	/// </summary>
	public class QuadTree
	{
		private readonly int _maxObjects;
		private readonly int _maxLevels;
		private readonly int _level;
		private readonly Rectangle _bounds;
		private readonly List<PhysicsObject> _objects = new List<PhysicsObject>();
		private QuadTree[] _children;

		public QuadTree(int inMaxObjects, int inMaxLevels, Rectangle inBounds) : this(inMaxObjects, inMaxLevels, inBounds, 0)
		{
		}

		private QuadTree(int inMaxObjects, int inMaxLevels, Rectangle inBounds, int inLevel)
		{
			_maxObjects = inMaxObjects;
			_maxLevels = inMaxLevels;
			_bounds = inBounds;
			_level = inLevel;
		}

		public void Insert(PhysicsObject inObject)
		{
			if (_children != null)
			{
				QuadTree child = ChildFor(inObject.Bounds);
				if (child != null)
				{
					child.Insert(inObject);
					return;
				}
			}
			_objects.Add(inObject);
			if (_children == null && _objects.Count > _maxObjects && _level < _maxLevels)
				Split();
		}

		/// <summary>Takes the body out wherever it is (its bounds may have moved since).</summary>
		public bool Remove(PhysicsObject inObject)
		{
			if (_objects.Remove(inObject))
				return true;
			if (_children != null)
			{
				for (int i = 0; i < _children.Length; i++)
				{
					if (_children[i].Remove(inObject))
						return true;
				}
			}
			return false;
		}

		/// <summary>The other bodies whose bounds overlap this body's bounds.</summary>
		public List<PhysicsObject> GetCollisions(PhysicsObject inObject)
		{
			List<PhysicsObject> result = new List<PhysicsObject>();
			Collect(inObject.Bounds, inObject, result);
			return result;
		}

		/// <summary>The bodies whose bounds overlap the area.</summary>
		public List<PhysicsObject> GetCollisions(Rectangle inArea)
		{
			List<PhysicsObject> result = new List<PhysicsObject>();
			Collect(inArea, null, result);
			return result;
		}

		/// <summary>Every overlapping pair of bodies, each pair once, in a fixed order.</summary>
		public OrderedSet<CollisionBroadPhase> GetAllCollisions()
		{
			OrderedSet<CollisionBroadPhase> pairs = new OrderedSet<CollisionBroadPhase>();
			List<PhysicsObject> all = new List<PhysicsObject>();
			CollectAll(all);
			for (int i = 0; i < all.Count; i++)
			{
				List<PhysicsObject> touching = GetCollisions(all[i]);
				for (int k = 0; k < touching.Count; k++)
					pairs.Add(new CollisionBroadPhase(all[i], touching[k]));
			}
			return pairs;
		}

		private void Collect(Rectangle inArea, PhysicsObject inExclude, List<PhysicsObject> outResult)
		{
			for (int i = 0; i < _objects.Count; i++)
			{
				if (_objects[i] != inExclude && _objects[i].Bounds.Intersects(inArea))
					outResult.Add(_objects[i]);
			}
			if (_children == null)
				return;
			for (int i = 0; i < _children.Length; i++)
			{
				if (_children[i]._bounds.Intersects(inArea))
					_children[i].Collect(inArea, inExclude, outResult);
			}
		}

		private void CollectAll(List<PhysicsObject> outAll)
		{
			outAll.AddRange(_objects);
			if (_children == null)
				return;
			for (int i = 0; i < _children.Length; i++)
				_children[i].CollectAll(outAll);
		}

		private QuadTree ChildFor(Rectangle inBounds)
		{
			for (int i = 0; i < _children.Length; i++)
			{
				if (_children[i]._bounds.Contains(inBounds))
					return _children[i];
			}
			return null;
		}

		private void Split()
		{
			int halfX = _bounds.Size.X / 2;
			int halfY = _bounds.Size.Y / 2;
			int quarterX = halfX / 2;
			int quarterY = halfY / 2;
			Numeric.CALRELIAVector2Int size = new Numeric.CALRELIAVector2Int(halfX, halfY);
			int cx = _bounds.Center.X;
			int cy = _bounds.Center.Y;
			_children = new QuadTree[4];
			_children[0] = new QuadTree(_maxObjects, _maxLevels, new Rectangle(new Numeric.CALRELIAVector2Int(cx - quarterX, cy - quarterY), size), _level + 1);
			_children[1] = new QuadTree(_maxObjects, _maxLevels, new Rectangle(new Numeric.CALRELIAVector2Int(cx + quarterX, cy - quarterY), size), _level + 1);
			_children[2] = new QuadTree(_maxObjects, _maxLevels, new Rectangle(new Numeric.CALRELIAVector2Int(cx - quarterX, cy + quarterY), size), _level + 1);
			_children[3] = new QuadTree(_maxObjects, _maxLevels, new Rectangle(new Numeric.CALRELIAVector2Int(cx + quarterX, cy + quarterY), size), _level + 1);

			List<PhysicsObject> here = new List<PhysicsObject>(_objects);
			_objects.Clear();
			for (int i = 0; i < here.Count; i++)
				Insert(here[i]);
		}
	}
}

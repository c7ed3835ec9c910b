/*
 * Drives a non-player Avatar: each GetInput call sets its horizontal speed, decides whether to
 * trail the head of its friends list, plans or reuses a Route of stairs between decks, turns that
 * into a left/right input or a Step onto stairs, halts before activated Danger triggers and may
 * queue an ability. Routes come from a breadth-first search over NavigationMap.decks that prefers
 * the fewest stairs and, among those, the shortest distance to the goal. The shouldPickNewRoute
 * flag carries replanning requests from one call to the next, and IdleAround pauses movement
 * through the idle flag.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class AIScript : Avatar
{

	bool shouldPickNewRoute = true;
	
	Vector2 goalPosition;
	
	public bool idle;

	public float MovementCivilized = 30f;
	public float MovementPanic = 160f;
	public float FollowSpeedFactor = 0.8f;

	public Avatar toFollow;
	public bool isLynching;

	public float SurvivabilityFactor = 0.05f;
	public float OceanLevelThreshold = 20f;

	/// <summary>
	/// Set while following, so the first call after toFollow clears forces exactly one fresh route.
	/// </summary>
	private bool toFollowWasntNull;

	public float trueSurvivability;
	public float followDist;
	Route route;

	public float breakupChance = 0.01f;


	public float minimumIdleTime = 2f;
	public float idleExtra = 10f;


	protected override void GetInput()
	{
		if (myDeck == null)
		{
			return;
		}
		ComputeMovementSpeed();
		
		
		// Unless lynching, an AI that is not the head of its group either leaves it, with chance
		// breakupChance once the group holds at least half the living avatars, or adopts the head
		// as its leader.
		if(!isLynching && friends[0]!=this)
		{
			if(friends.Count>=Avatar.NumAlive/2 && UnityEngine.Random.value < breakupChance)
			{
				RemoveFromFriendList(this);
			}
			else
			{
				toFollow = friends[0];
			}
		}
		if(toFollow != null)
		{
			if(Vector3.Distance(toFollow.transform.position, transform.position)<=10f)
			{
				toFollow = null;
				shouldPickNewRoute = true;
			}
			else
			{

				// Aims followDist behind the leader along its facing: a leader at x=100 facing +x
				// with followDist 30 gives a goal at x=70, at the leader's height.
				Vector2 follgoal = new Vector2((toFollow.transform.position.x-toFollow.FacingDirection.x*followDist),toFollow.transform.position.y);
				Route follRoute = FindRouteToPosition(follgoal);
				if(follRoute!=null)
				{
					route = follRoute;
				}
				toFollowWasntNull=true;
				shouldPickNewRoute = false;
			}
		}
		else if(toFollowWasntNull)
		{
			shouldPickNewRoute = true;
			toFollowWasntNull = false;
		}
		inputMovement = Vector3.zero;
		Vector3 targetDir = Vector3.zero;
		if(shouldPickNewRoute || route == null)
		{
			route = PickGoalPosition();
		}		
		shouldPickNewRoute = false;
		if(!idle)
		{	
			if((collisionFlags & CollisionFlags.Sides) != 0)
			{
				isJumping = true;
			}
			if(route.staircaseSequence.Count > 0)
			{
				Stairs seq = route.staircaseSequence[0];
				// Replans on the next call when the first stair is no longer on this deck or leads
				// to a deck the ocean has reached.
				if(seq.myDeck != myDeck || !IsDeckAViableOption(route.staircaseSequence[0].EndPoint.myDeck))
				{
					shouldPickNewRoute = true;
				}
				// Near the stair with a trigger active, the avatar steps and drops that stair from
				// the route; targetDir then stays zero, so it stands still this call.
				if(HasControl && activeTrigger != null && Vector3.Distance(seq.transform.position, transform.position)<20)
				{
				    Step();
				    justStepped = true;
					route.staircaseSequence.Remove(seq);
				}
				else
				targetDir = seq.transform.position - transform.position;
			}
			else
			{
				// A goal more than 50 units above or below is treated as off this deck, so the
				// route is redone.
				if(Mathf.Abs(goalPosition.y - transform.position.y)>50f)
				{
					shouldPickNewRoute = true;
				}

				targetDir = goalPosition - new Vector2(transform.position.x, transform.position.y);
			}
			
			// Only the sign of the x offset is used, so speed comes from MovementSpeedHorizontal;
			// a follower halts once within followDist+10 of its leader.
			if(targetDir.x == 0 || (toFollow!=null && Vector3.Distance(transform.position, toFollow.transform.position)<(followDist+10)))
				inputMovement = Vector3.zero;
			else
			{
				inputMovement = new Vector3(Mathf.Sign(targetDir.x),0,0);
			}
			
			// Getting within 15 units of the goal requests a new one; in civilized mode an AI with
			// no leader idles first.
			if(Vector3.Distance(goalPosition, transform.position) < 15)
			{
				shouldPickNewRoute = true;
				if(DoomBringer.CivilizedMode && toFollow==null)
				StartCoroutine(IdleAround());
			}
		}
		
		//If you're about to walk head-on into a trap, stop immediately
		RaycastHit[] hits = Physics.RaycastAll(transform.position, inputMovement, 40f, 1<<(int)LayerList.TRIGGER);
		// Any activated Danger hit within 40 units along the movement direction cancels movement
		// and forces a replan.
		foreach(RaycastHit hit in hits)
		{
			Danger danger = hit.collider.gameObject.GetComponent<Danger>();
			if(danger!=null && danger.Activated)
			{
				inputMovement = Vector3.zero;
				shouldPickNewRoute = true;
			}
		}
		PerformAbilities();
	}

	protected void PerformAbilities()
	{
		if(!DoomBringer.CivilizedMode)
		{
			// The chance to act per call is SurvivabilityFactor times trueSurvivability, e.g. 0.05
			// × 0.8 = 0.04, and a lyncher always acts. Half the actions are pushes; the rest
			// depend on type, with a Lyncher lynching 20% of the time and shooting otherwise.
			if(isLynching || UnityEngine.Random.value<SurvivabilityFactor*trueSurvivability)
			{
				if(UnityEngine.Random.value < 0.5)
					goingToPush = true;
				else
				switch(myType)
				{
				case AbilityType.Charger:
					goingToCharge = true;
					break;
				case AbilityType.Thrower:
					goingToThrow  = true;
					break;
				case AbilityType.Lyncher:
					if(UnityEngine.Random.value<0.2)
						goingToLynch = true;
					else
						goingToShoot = true;
					break;
				}
			}
		}
	}
	protected void ComputeMovementSpeed()
	{
		// Frozen when tagged soundscape or in shock; civilized on a deck above water it walks at
		// MovementCivilized, or at FollowSpeedFactor of the player's speed when the player heads
		// its group; otherwise it runs at MovementPanic.
		if(tag == "soundscape" || DoomBringer.inShock)
		{
			MovementSpeedHorizontal = 0f;
		}
		else if(DoomBringer.CivilizedMode && IsDeckAViableOption(myDeck))
		{
			if(friends[0].tag == "Player")
			{
				MovementSpeedHorizontal = FollowSpeedFactor * 
					GameObject.FindGameObjectWithTag("Player").GetComponent<Avatar>().MovementSpeedHorizontal;
			}
			else
				MovementSpeedHorizontal = MovementCivilized;
		}
		else
		{
			MovementSpeedHorizontal = MovementPanic;
		}
	}
	
	Route FindRouteToPosition(Vector2 goalPos)
	{
		return FindRouteToPosition(goalPos, new List<Stairs>());
	}
	Route FindRouteToPosition(Vector2 goalPos, List<Stairs> toAvoid)
	{
		// Overwrites goalPosition as a side effect, so every route request also moves the goal
		// that GetInput steers toward.
		goalPosition = goalPos;
		GameObject endDeck = null;
		if(toFollow != null)
		endDeck = toFollow.myDeck;
		else
		endDeck = FindDeck(goalPos);
		// A goal on the same deck gets an empty route, meaning walk straight toward goalPosition.
		if(myDeck == endDeck)
		{
			return new Route();
		}
		//No point to change the route if the goal has basically stayed the same place, 
		//plus if this particular routine is called a lot we run the risk of an infinite loop...
		if(route!=null && route.staircaseSequence.Count>0)
		{
			GameObject lastNodesDeck = route.staircaseSequence.FindLast(s => true).EndPoint.myDeck; 
			if(lastNodesDeck == endDeck)
				return route;
		}
		// Scene decks are matched to NavigationMap decks by exact position equality; toAvoid is
		// passed on as the search's explored list and grows during it.
		if(myDeck!=null && endDeck!=null)
			return FindRoute(NavigationMap.decks.Find(d=>myDeck.transform.position.Equals(d.position)), 
			                 NavigationMap.decks.Find(d=>endDeck.transform.position.Equals(d.position)),goalPosition, toAvoid);
		return new Route();
	}

	protected IEnumerator IdleAround()
	{
		idle = true;
		// Idle time is (minimumIdleTime + r × idleExtra) scaled by 1 in civilized mode and 0.2
		// otherwise; with the defaults and r=0.5 that is 7 s or 1.4 s.
		yield return new WaitForSeconds( (DoomBringer.CivilizedMode ? 1f : 0.2f) * (minimumIdleTime+UnityEngine.Random.value*idleExtra));
		idle = false;
	}

	
	Route PickGoalPosition()
	{
		Vector2 pos;
		if(!DoomBringer.CivilizedMode && UnityEngine.Random.value<DoomBringer.RouteToPlayerChance)
		{
			GameObject player = GameObject.FindGameObjectWithTag("Player");
			toFollow = player.GetComponent<Avatar>();
			pos = new Vector2(player.transform.position.x, player.transform.position.y);
			
		}
		else
		{
			float totalWeight = 0f;
			List<AIBaitScript> baits = new List<AIBaitScript>();
			UnityEngine.Object[] objects = FindObjectsOfType(typeof(AIBaitScript));
			foreach(AIBaitScript baitScript in objects)
			{
				totalWeight+=baitScript.weight;
				baits.Add(baitScript);
			}
			// Subtracting weights until the running total is no longer above randomWeight leaves
			// iteration one past the chosen bait. With weights 1 and 3 and randomWeight 2, the
			// total goes 4→3→0, iteration ends at 2, and baits[1] is chosen.
			float randomWeight = UnityEngine.Random.value*totalWeight;
			int iteration = 0;
			while(totalWeight>randomWeight)
			{
				totalWeight -= baits[iteration++].weight;
			}
			AIBaitScript result = baits[iteration-1];
			// The goal x is spread uniformly within ±width/2 of the bait's centre.
			pos = new Vector2(result.transform.position.x + (0.5f - UnityEngine.Random.value)*result.width, result.transform.position.y);
			
		}
			
		return FindRouteToPosition(pos);
	}

	Route FindRoute(NavigationMap.Deck startDeck, NavigationMap.Deck endDeck, Vector2 goalPosition)
	{
		return FindRoute(startDeck, endDeck, goalPosition, new List<Stairs>());
	}
	
	Route FindRoute(NavigationMap.Deck startDeck, NavigationMap.Deck endDeck, Vector2 goalPosition, List<Stairs> explored)
	{
		int smallestRoute = -1;
		float closestToGoal = 0f;
		Route closest = null;

		if(startDeck.position.Equals(endDeck.position))
		{
			return new Route();
		}
		
		
		// Seeds the queue with one single-stair route per unexplored stair on the start deck,
		// measured from the avatar's current position.
		List<Route> options = new List<Route>();
		foreach(NavigationMap.Deck map in NavigationMap.decks)
		{
			if(map.position.Equals(startDeck.position))
			{
				options.AddRange(map.stairs.FindAll(s=>!explored.Contains(s))
				                 .ConvertAll<Route>(s=>new Route(new Vector2(transform.position.x, transform.position.y),s)));
				break;
			}
		}
		// Routes are taken from the front and appended at the back, so they come out in order of
		// stair count.
		while(options.Count > 0)
		{
			Route currentRoute = options[0];
			options.RemoveAt(0);
			var endpoint = currentRoute.staircaseSequence[currentRoute.staircaseSequence.Count-1].EndPoint;
			NavigationMap.Deck endMap = NavigationMap.decks.Find(
				d=>d.position.Equals(endpoint.myDeck.transform.position));
			
			//Discard maps that are already larger than another route to our destination
			if(smallestRoute != -1 && currentRoute.staircaseSequence.Count > smallestRoute)
			{
				//Seems like the same node can SOMETIMES be explored more than once, we assume the closest one is the best
				return closest;
			}
			
			//Check if a map matches the one we're looking for
			else if(endMap.position.Equals(endDeck.position))
			{
				// The first route reaching the end deck fixes the minimal stair count; later ones
				// of that count replace it only if their total distance to the goal is smaller.
				if(smallestRoute == -1)
				{
					smallestRoute = currentRoute.staircaseSequence.Count;				
					closestToGoal = currentRoute.FindTotalDistance(goalPosition);
					closest = currentRoute;
				}
				else
				{
					float newClosestToGoal = currentRoute.FindTotalDistance(goalPosition);
					if(newClosestToGoal < closestToGoal)
					{
						closest = currentRoute;
						closestToGoal = newClosestToGoal;
					}
				}
			}
			
			//Add all other maps that have not been explored yet to the exploration queue.
			foreach(Stairs newStairs in endMap.stairs)
			{
				// Skips the stair just arrived through, so its paired stair back is not queued.
				if(!explored.Contains(newStairs) && newStairs != endpoint)
				{
					options.Add(new Route(newStairs,currentRoute.staircaseSequence,currentRoute.distance));
				}
			}
			explored.Add(currentRoute.staircaseSequence[currentRoute.staircaseSequence.Count-1]);
		}
		// The closest route found, or an empty route when endDeck cannot be reached.
		return closest != null ? closest : new Route();
	}

	bool IsDeckAViableOption(GameObject deck)
	{
		// A deck stays usable while the ocean is lower than the deck's y plus OceanLevelThreshold:
		// a deck at y=100 is usable with the ocean at 115 but not at 125.
		return ocean.transform.position.y < deck.transform.position.y + OceanLevelThreshold;
	}

	[Serializable]
	class Route
	{
		public List<Stairs> staircaseSequence;
		public float distance;
		public Vector2 startPosition;
		public Route(Vector2 startPos, Stairs startNode)
		{
			staircaseSequence = new List<Stairs>();
			staircaseSequence.Add(startNode);
			startPosition = startPos;
			distance = Vector2.Distance(startPos, new Vector2(startNode.transform.position.x, startNode.transform.position.y));
		}
		public Route(Stairs newNode, List<Stairs> oldRoute, float oldDistance)
		{
			Vector3 oldPos = oldRoute.FindLast(s=>true).transform.position;
			Vector3 newPos = newNode.transform.position;
			// Copies the old list before appending, so sibling routes in the search queue never
			// share one list.
			distance = oldDistance + Vector3.Distance(oldPos, newPos);
			
			staircaseSequence = new List<Stairs>();
			staircaseSequence.AddRange(oldRoute);
			staircaseSequence.Add(newNode);
		}
		public Route()
		{
			staircaseSequence = new List<Stairs>();
			distance = 0f;
		}
		public float FindTotalDistance(Vector2 goal)
		{
			// Needs at least one stair; adds the straight distance from the last stair to the goal
			// onto the accumulated leg length.
			Vector3 lastPos3 = staircaseSequence.FindLast(s=>true).transform.position;
			Vector2 lastPos2 = new Vector2(lastPos3.x,lastPos3.y);
			return distance + Vector2.Distance(lastPos2, goal);
		}
	}
}

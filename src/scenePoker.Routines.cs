/*
 * Drives the timed steps of the poker scene as Boo.Lang generator state machines. Each routine is
 * a factory that holds its arguments plus the owning scenePoker, and each enumerator starts in its
 * default branch. It then moves through numbered states by returning Yield(nextState, instruction)
 * so Unity waits on that instruction, and finishes through YieldDefault(1). The sync and poll
 * routines fetch server state over the socket or the HTTP api and hand poker.data to the owner's
 * handlers. The other routines animate table events: points earned, turn timeouts, winners, and
 * the flop, turn and river cards. The last two download gift images and lay out the gift grids.
 */
using Boo.Lang;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public partial class scenePoker : MonoBehaviour
{
	/// <summary>
	/// Runs one sync request and ends; nothing here loops back, so each further round needs a new
	/// start.
	/// </summary>
	[Serializable]
	internal sealed class SyncRoutine : GenericGenerator<YieldInstruction>
	{
		internal scenePoker owner;

		public SyncRoutine(scenePoker owner)
		{
			this.owner = owner;
		}

		public override IEnumerator<YieldInstruction> GetEnumerator()
		{
			return new Enumerator(owner);
		}

		[Serializable]
		internal sealed class Enumerator : GenericGeneratorEnumerator<YieldInstruction>, IEnumerator
		{
			internal scenePoker owner;

			public Enumerator(scenePoker owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// The first call lands in default, which picks the transport. State 2 resumes after
			/// the socket wait and state 3 after the HTTP request; both then end in state 1, where
			/// any further call returns false.
			/// </summary>
			public override bool MoveNext()
			{
				switch (_state)
				{
					case 1:
						return false;
					case 2:
						// With sockets the routine only emits after waiting owner.speed seconds;
						// the reply is handled elsewhere and not awaited here.
						owner.socket.Emit("get_sync", owner.usr);
						YieldDefault(1);
						return false;
					case 3:
						// poker.data is read only after the api coroutine yielded in default has
						// finished, so it holds that request's result.
						owner.syncServerResponse(owner.poker.data);
						YieldDefault(1);
						return false;
					default:
						owner.checkLatency();
						// The sync start time is recorded just before the request goes out, right
						// after the latency check runs.
						owner.timeNow = DateTime.Now.Ticks;
						if (owner.useSockets)
						{
							return Yield(2, new WaitForSeconds(owner.speed));
						}
						// Unity resumes this routine only when the nested api coroutine completes,
						// which is why the handler in state 3 can use its data.
						return Yield(3, owner.StartCoroutine(owner.poker.api("synchronize.php?")));
				}
			}
		}
	}

	/// <summary>
	/// Same two-way shape as the sync routine, but it asks for the poker state and passes the
	/// result to pollServerResponse. It also skips the latency check and timestamp.
	/// </summary>
	[Serializable]
	internal sealed class PollRoutine : GenericGenerator<YieldInstruction>
	{
		internal scenePoker owner;

		public PollRoutine(scenePoker owner)
		{
			this.owner = owner;
		}

		public override IEnumerator<YieldInstruction> GetEnumerator()
		{
			return new Enumerator(owner);
		}

		[Serializable]
		internal sealed class Enumerator : GenericGeneratorEnumerator<YieldInstruction>, IEnumerator
		{
			internal scenePoker owner;

			public Enumerator(scenePoker owner)
			{
				this.owner = owner;
			}

			public override bool MoveNext()
			{
				switch (_state)
				{
					case 1:
						return false;
					case 2:
						owner.socket.Emit("get_poker", owner.usr);
						YieldDefault(1);
						return false;
					case 3:
						owner.pollServerResponse(owner.poker.data);
						YieldDefault(1);
						return false;
					default:
						if (owner.useSockets)
						{
							return Yield(2, new WaitForSeconds(owner.speed));
						}
						// The query string carries f=1 on every HTTP poll.
						return Yield(3, owner.StartCoroutine(owner.poker.api("get_poker.php?f=1")));
				}
			}
		}
	}

	/// <summary>
	/// Shows the points the local player earned. It fades the points panel in over their seat and
	/// plays effects, waits 1.6 seconds, then sends the panel off with a burn effect and hands over
	/// to FinishPoints.
	/// </summary>
	[Serializable]
	internal sealed class PointsRoutine : GenericGenerator<WaitForSeconds>
	{
		internal scenePoker owner;

		public PointsRoutine(scenePoker owner)
		{
			this.owner = owner;
		}

		public override IEnumerator<WaitForSeconds> GetEnumerator()
		{
			return new Enumerator(owner);
		}

		[Serializable]
		internal sealed class Enumerator : GenericGeneratorEnumerator<WaitForSeconds>, IEnumerator
		{
			/// <summary>
			/// Kept as a field because the tween is created in state 2 and must outlive the
			/// MoveNext call that made it.
			/// </summary>
			internal TweenPosition tween;

			internal scenePoker owner;

			public Enumerator(scenePoker owner)
			{
				this.owner = owner;
			}

			public override bool MoveNext()
			{
				switch (_state)
				{
					case 1:
						return false;
					case 2:
						GameObject.Find("pnlPoints/EffectBurn").GetComponent<ParticleSystem>().Play(true);
						// The panel slides to (-350, 200, 0) over 2 seconds while the burn effect
						// plays.
						tween = TweenPosition.Begin(GameObject.Find("pnlPoints"), 2f, new Vector3(-350f, 200f, 0f));
						// FinishPoints runs when the slide ends, after this routine itself has
						// already finished.
						EventDelegate.Add(tween.onFinished, owner.FinishPoints);
						YieldDefault(1);
						return false;
					default:
						// Only the exact string "false" disables the display; a missing key reads
						// as an empty string and lets it run.
						if (PlayerPrefs.GetString("playerLevelEnabled") == "false")
						{
							return false;
						}
						// A seat of -1 or below means the local player is not seated, so nothing
						// is shown.
						if (owner.myPos <= -1)
						{
							YieldDefault(1);
							return false;
						}
						owner.PlaySoundFile("thunder");
						// The panel is placed on pnlPlayer(myPos - 1), so myPos counts seats from
						// 1: myPos 3 uses pnlPlayer2. The label shows the gain since lastPoints;
						// points 150 and lastPoints 100 give "+50 points".
						TweenAlpha.Begin(GameObject.Find("pnlPoints"), 1f, 1f, 0f);
						((UIPanel)GameObject.Find("pnlPoints").GetComponent(typeof(UIPanel))).transform.position = ((UIPanel)GameObject.Find("pnlPlayer" + (owner.myPos - 1)).GetComponent(typeof(UIPanel))).transform.position;
						((UILabel)GameObject.Find("pnlPoints/lblPoints").GetComponent(typeof(UILabel))).text = "+" + (owner.points - owner.lastPoints) + " points";
						GameObject.Find("pnlPoints/EffectStreaks").GetComponent<ParticleSystem>().Play(true);
						// 1.6 seconds lets the fade-in and streak effect play before the panel
						// moves away.
						return Yield(2, new WaitForSeconds(1.6f));
				}
			}
		}
	}

	/// <summary>
	/// Pulses the active player's seat when their timer has run out, restores the seat display,
	/// restarts the timer, and shows the action controls if it is the local player's turn.
	/// playerStatus "0" means the circular timer should be started.
	/// </summary>
	[Serializable]
	internal sealed class TurnRoutine : GenericGenerator<WaitForSeconds>
	{
		internal string playerStatus;

		internal scenePoker owner;

		public TurnRoutine(string playerStatus, scenePoker owner)
		{
			this.playerStatus = playerStatus;
			this.owner = owner;
		}

		public override IEnumerator<WaitForSeconds> GetEnumerator()
		{
			return new Enumerator(playerStatus, owner);
		}

		[Serializable]
		internal sealed class Enumerator : GenericGeneratorEnumerator<WaitForSeconds>, IEnumerator
		{
			internal string playerStatus;

			internal scenePoker owner;

			public Enumerator(string playerStatus, scenePoker owner)
			{
				this.playerStatus = playerStatus;
				this.owner = owner;
			}

			/// <summary>
			/// Default checks whether the active seat's timer has run down and scales the seat up
			/// or resets it. States 2 and 3 blank the seat for 0.15 seconds, and state 4 restores
			/// it, restarts the timer and may show the local player's controls.
			/// </summary>
			public override bool MoveNext()
			{
				switch (_state)
				{
					case 1:
						return false;
					case 2:
					case 3:
						// State 2 is the local player's seat, which ends up at 1.3 scale; any
						// other seat settles at 0.9.
						if (_state == 2)
						{
							TweenScale.Begin(GameObject.Find(owner.activePlayerPanel), 0.05f, new Vector3(1.3f, 1.3f, 1.3f));
						}
						else
						{
							TweenScale.Begin(GameObject.Find(owner.activePlayerPanel), 0.05f, new Vector3(0.9f, 0.9f, 0.9f));
						}
						((UIButton)GameObject.Find(owner.activePlayerPanel).transform.parent.gameObject.GetComponent(typeof(UIButton))).isEnabled = false;
						((UISprite)GameObject.Find(owner.activePlayerPanel).transform.parent.gameObject.GetComponent(typeof(UISprite))).spriteName = string.Empty;
						((UILabel)GameObject.Find(owner.activePlayerPanel + "/pnlFrame/lblName").GetComponent(typeof(UILabel))).alpha = 0f;
						((UILabel)GameObject.Find(owner.activePlayerPanel + "/pnlFrame/lblLevel").GetComponent(typeof(UILabel))).alpha = 0f;
						((UISprite)GameObject.Find(owner.activePlayerPanel + "/pnlFrame/imgFlag").GetComponent(typeof(UISprite))).alpha = 0f;
						// The seat stays blank, with button disabled, sprite cleared and labels
						// hidden, for 0.15 seconds, giving a short flash.
						return Yield(4, new WaitForSeconds(0.15f));
					case 4:
						((UISprite)GameObject.Find(owner.activePlayerPanel).transform.parent.gameObject.GetComponent(typeof(UISprite))).spriteName = "sit";
						((UIButton)GameObject.Find(owner.activePlayerPanel).transform.parent.gameObject.GetComponent(typeof(UIButton))).isEnabled = true;
						((UILabel)GameObject.Find(owner.activePlayerPanel + "/pnlFrame/lblName").GetComponent(typeof(UILabel))).alpha = 1f;
						((UILabel)GameObject.Find(owner.activePlayerPanel + "/pnlFrame/lblLevel").GetComponent(typeof(UILabel))).alpha = 1f;
						((UISprite)GameObject.Find(owner.activePlayerPanel + "/pnlFrame/imgFlag").GetComponent(typeof(UISprite))).alpha = 1f;
						((TweenColor)GameObject.Find(owner.activePlayerPanel + "/timer").GetComponent(typeof(TweenColor))).ResetToBeginning();
						((TweenColor)GameObject.Find(owner.activePlayerPanel + "/timer").GetComponent(typeof(TweenColor))).enabled = true;
						((UISprite)GameObject.Find(owner.activePlayerPanel + "/pnlFrame/imgBg").GetComponent(typeof(UISprite))).spriteName = "backAvatar";
						if (playerStatus == "0")
						{
							((CircularTimer)GameObject.Find(owner.activePlayerPanel + "/timer").GetComponent(typeof(CircularTimer))).Run();
						}
						// The timer object is faded in over 0.5 seconds after being reset and
						// re-enabled above.
						TweenAlpha.Begin(GameObject.Find(owner.activePlayerPanel + "/timer"), 0.5f, 1f, 0f);
						// Controls are only worked out when the active player is the local user.
						if (owner.activePlayerName == owner.myUsername)
						{
							// Ticks are 100 ns, so dividing by 10,000,000 gives whole seconds. A
							// gap of 15,000,000 ticks gives 1, below 2, so the routine ends
							// without notifying or showing controls again.
							if ((DateTime.Now.Ticks - owner.timeLastAction) / 10000000 < 2)
							{
								return false;
							}
							owner.timeLastAction = DateTime.Now.Ticks;
							if (((UIToggle)GameObject.Find("wdgMenu/pnlMenu/chkVibrate").GetComponent(typeof(UIToggle))).value)
							{
								Handheld.Vibrate();
							}
							owner.PlaySoundFile("notify");
							// The call amount is what the table bet exceeds the player's own bet
							// by: a table bet of 200 and player bet of 50 give 150.
							owner.callamount = owner.tablebet - owner.playerbet;
							// A player with no chips left gets no action controls.
							if (owner.mypot <= 0)
							{
								owner.hideControls(false);
							}
							else if (owner.mypot > owner.callamount || owner.mypot <= 0)
							{
								// An open bet to call, with raising allowed (mraise not 0), shows
								// the call panel.
								if (!(owner.tablebet <= owner.playerbet) && owner.mraise != 0)
								{
									owner.showControls("pnlCallAction");
								}
								else if (!(owner.winpot < owner.tablebet - owner.playerbet))
								{
									// With no bet to call and raising allowed, a check is offered
									// unless hand is 5.
									if (owner.mraise != 0)
									{
										if (owner.tablebet == owner.playerbet && owner.hand != 5)
										{
											owner.showControls("pnlCheckAction");
										}
										else
										{
											owner.showControls("pnlCallAction");
										}
									}
									else
									{
										owner.showControls("pnlCheckAction");
									}
								}
								else
								{
									owner.showControls("pnlCallAction");
								}
							}
							else
							{
								// When the player's chips do not exceed the call amount, only the
								// all-in panel is offered.
								owner.showControls("pnlAllinAction");
							}
						}
						YieldDefault(1);
						return false;
					default:
						// The controls are hidden for anyone but the active local player before
						// any timer check.
						if (owner.activePlayerName != owner.myUsername)
						{
							owner.hideControls(false);
						}
						// The guards stop early when there is no active player, the active timer
						// still has fill left, or no panel name is set. The pulse only runs once
						// the timer is empty.
						if (owner.activePlayer == -1)
						{
							return false;
						}
						if (!(((UISprite)GameObject.Find(owner.activePlayerPanel + "/timer").GetComponent(typeof(UISprite))).fillAmount <= 0f))
						{
							return false;
						}
						if (owner.activePlayerPanel == string.Empty)
						{
							return false;
						}
						// The local player's own seat pulses larger, 1.4, and goes to state 2;
						// other seats reset to 1 and go to state 3.
						if (owner.myPos != -1 && owner.activePlayerPanel == "pnlPlayer" + (owner.myPos - 1))
						{
							TweenScale.Begin(GameObject.Find(owner.activePlayerPanel), 0.05f, new Vector3(1.4f, 1.4f, 1.4f));
							return Yield(2, new WaitForSeconds(0.1f));
						}
						TweenScale.Begin(GameObject.Find(owner.activePlayerPanel), 0.05f, new Vector3(1f, 1f, 1f));
						return Yield(3, new WaitForSeconds(0.1f));
				}
			}
		}
	}

	/// <summary>
	/// Plays the payout and highlight for every seat whose name label matches winner. It scans the
	/// nine player panels, may pause a second before each match when several winners are shown, and
	/// then raises winnerCount by one.
	/// </summary>
	[Serializable]
	internal sealed class WinnersRoutine : GenericGenerator<WaitForSeconds>
	{
		internal string winner;

		internal scenePoker owner;

		public WinnersRoutine(string winner, scenePoker owner)
		{
			this.winner = winner;
			this.owner = owner;
		}

		public override IEnumerator<WaitForSeconds> GetEnumerator()
		{
			return new Enumerator(winner, owner);
		}

		[Serializable]
		internal sealed class Enumerator : GenericGeneratorEnumerator<WaitForSeconds>, IEnumerator
		{
			/// <summary>
			/// Kept as a field so the seat scan can resume at the same panel after the one-second
			/// pause.
			/// </summary>
			internal int index;

			internal TweenAlpha tween;

			internal string winner;

			internal scenePoker owner;

			public Enumerator(string winner, scenePoker owner)
			{
				this.winner = winner;
				this.owner = owner;
			}

			public override bool MoveNext()
			{
				if (_state == 1)
				{
					return false;
				}
				// State 2 means this call resumes after the pause. The name check is skipped for
				// the current index, since that seat already matched.
				bool resumed = _state == 2;
				if (!resumed)
				{
					// Nothing is shown when winners are already displayed or no winner name is
					// given.
					if (owner.displayedWinners || winner == string.Empty)
					{
						return false;
					}
					index = 0;
				}
				while (index < 9)
				{
					if (resumed || winner == ((UILabel)owner.playerPanel[index].transform.Find("pnlFrame/lblName").GetComponent(typeof(UILabel))).text)
					{
						// From the second winner on, each matching seat waits one second before
						// its payout, so several winners are revealed in turn.
						if (!resumed && owner.winnerCount > 1)
						{
							return Yield(2, new WaitForSeconds(1f));
						}
						resumed = false;
						// A winPots entry of "0" means this seat gets no payout animation.
						if (!"0".Equals(owner.winPots[index]))
						{
							owner.PayoutAction(index);
						}
						// Face-down card sprites are cleared to an empty name so they no longer
						// show the card back.
						if (((UISprite)owner.playerPanel[index].transform.Find("pnlCards/cardA").GetComponent(typeof(UISprite))).spriteName == "facedown")
						{
							((UISprite)owner.playerPanel[index].transform.Find("pnlCards/cardA").GetComponent(typeof(UISprite))).spriteName = string.Empty;
						}
						if (((UISprite)owner.playerPanel[index].transform.Find("pnlCards/cardB").GetComponent(typeof(UISprite))).spriteName == "facedown")
						{
							((UISprite)owner.playerPanel[index].transform.Find("pnlCards/cardB").GetComponent(typeof(UISprite))).spriteName = string.Empty;
						}
						// Each winCards entry is a comma-separated list of sprite names. A seat
						// card whose sprite equals any non-empty name fades in along with its win
						// overlay; the empty check ignores blanks from a trailing comma.
						foreach (string cardSet in (IEnumerable)owner.winCards)
						{
							string[] cards = cardSet.Split(',');
							for (int i = 0; i < cards.Length; i++)
							{
								if (((UISprite)owner.playerPanel[index].transform.Find("pnlCards/cardA").GetComponent(typeof(UISprite))).spriteName == cards[i] && cards[i] != string.Empty)
								{
									TweenAlpha.Begin(GameObject.Find(owner.playerPanel[index].name + "/pnlCards/cardA"), 0.3f, 1f, 0f);
									TweenAlpha.Begin(GameObject.Find(owner.playerPanel[index].name + "/pnlCards/cardA/win"), 0.3f, 1f, 0f);
								}
								if (((UISprite)owner.playerPanel[index].transform.Find("pnlCards/cardB").GetComponent(typeof(UISprite))).spriteName == cards[i] && cards[i] != string.Empty)
								{
									TweenAlpha.Begin(GameObject.Find(owner.playerPanel[index].name + "/pnlCards/cardB"), 0.3f, 1f, 0f);
									TweenAlpha.Begin(GameObject.Find(owner.playerPanel[index].name + "/pnlCards/cardB/win"), 0.3f, 1f, 0f);
								}
							}
						}
						// The winner badge sprite is "winner-" plus the winTypes entry at the
						// current winnerCount, so the order of winners picks the badge.
						Debug.Log("WIN TYPE: " + owner.winTypes[owner.winnerCount].ToString());
						((UISprite)GameObject.Find(owner.playerPanel[index].name + "/imgWinner").GetComponent(typeof(UISprite))).spriteName = "winner-" + owner.winTypes[owner.winnerCount].ToString();
						// The panel fade waits 0.3 seconds, lasts 0.3 seconds and then calls
						// AnimateWin.
						tween = TweenAlpha.Begin(owner.playerPanel[index], 0.3f, 1f, 0f);
						tween.delay = 0.3f;
						tween.duration = 0.3f;
						tween.Play(true);
						EventDelegate.Add(tween.onFinished, owner.AnimateWin);
					}
					index++;
				}
				// winnerCount rises once per run, not per matched seat.
				owner.winnerCount++;
				YieldDefault(1);
				return false;
			}
		}
	}

	/// <summary>
	/// Clears the last actions, then fades in the three flop cards 0.1 seconds apart.
	/// </summary>
	[Serializable]
	internal sealed class FlopRoutine : GenericGenerator<WaitForSeconds>
	{
		internal scenePoker owner;

		public FlopRoutine(scenePoker owner)
		{
			this.owner = owner;
		}

		public override IEnumerator<WaitForSeconds> GetEnumerator()
		{
			return new Enumerator(owner);
		}

		[Serializable]
		internal sealed class Enumerator : GenericGeneratorEnumerator<WaitForSeconds>, IEnumerator
		{
			internal scenePoker owner;

			public Enumerator(scenePoker owner)
			{
				this.owner = owner;
			}

			public override bool MoveNext()
			{
				switch (_state)
				{
					case 1:
						return false;
					case 2:
						// dealtFlop is set before the first card fades in.
						owner.dealtFlop = true;
						TweenAlpha.Begin(GameObject.Find("pnlTable/imgCard1"), 0.3f, 1f, 0f);
						return Yield(3, new WaitForSeconds(0.1f));
					case 3:
						TweenAlpha.Begin(GameObject.Find("pnlTable/imgCard2"), 0.3f, 1f, 0f);
						return Yield(4, new WaitForSeconds(0.1f));
					case 4:
						TweenAlpha.Begin(GameObject.Find("pnlTable/imgCard3"), 0.3f, 1f, 0f);
						YieldDefault(1);
						return false;
					default:
						owner.animateAwayActions();
						return Yield(2, new WaitForSeconds(0.1f));
				}
			}
		}
	}

	/// <summary>
	/// Clears the last actions, waits 0.1 seconds, marks the turn as dealt and fades in the fourth
	/// table card.
	/// </summary>
	[Serializable]
	internal sealed class TurnCardRoutine : GenericGenerator<WaitForSeconds>
	{
		internal scenePoker owner;

		public TurnCardRoutine(scenePoker owner)
		{
			this.owner = owner;
		}

		public override IEnumerator<WaitForSeconds> GetEnumerator()
		{
			return new Enumerator(owner);
		}

		[Serializable]
		internal sealed class Enumerator : GenericGeneratorEnumerator<WaitForSeconds>, IEnumerator
		{
			internal scenePoker owner;

			public Enumerator(scenePoker owner)
			{
				this.owner = owner;
			}

			public override bool MoveNext()
			{
				switch (_state)
				{
					case 1:
						return false;
					case 2:
						owner.dealtTurn = true;
						TweenAlpha.Begin(GameObject.Find("pnlTable/imgCard4"), 0.3f, 1f, 0f);
						YieldDefault(1);
						return false;
					default:
						owner.animateAwayActions();
						return Yield(2, new WaitForSeconds(0.1f));
				}
			}
		}
	}

	/// <summary>
	/// Same as the turn routine but for the river: it sets dealtRiver and fades in the fifth table
	/// card.
	/// </summary>
	[Serializable]
	internal sealed class RiverRoutine : GenericGenerator<WaitForSeconds>
	{
		internal scenePoker owner;

		public RiverRoutine(scenePoker owner)
		{
			this.owner = owner;
		}

		public override IEnumerator<WaitForSeconds> GetEnumerator()
		{
			return new Enumerator(owner);
		}

		[Serializable]
		internal sealed class Enumerator : GenericGeneratorEnumerator<WaitForSeconds>, IEnumerator
		{
			internal scenePoker owner;

			public Enumerator(scenePoker owner)
			{
				this.owner = owner;
			}

			public override bool MoveNext()
			{
				switch (_state)
				{
					case 1:
						return false;
					case 2:
						owner.dealtRiver = true;
						TweenAlpha.Begin(GameObject.Find("pnlTable/imgCard5"), 0.3f, 1f, 0f);
						YieldDefault(1);
						return false;
					default:
						owner.animateAwayActions();
						return Yield(2, new WaitForSeconds(0.1f));
				}
			}
		}
	}

	/// <summary>
	/// Downloads one gift image by id, saves it under the gifts folder as id.png, and then asks the
	/// owner to load it with its category, name and prices.
	/// </summary>
	[Serializable]
	internal sealed class GiftDownloadRoutine : GenericGenerator<WWW>
	{
		internal string imageId;

		internal string category;

		internal string name;

		internal int priceChips;

		internal int priceDiamonds;

		internal scenePoker owner;

		public GiftDownloadRoutine(string imageId, string category, string name, int priceChips, int priceDiamonds, scenePoker owner)
		{
			this.imageId = imageId;
			this.category = category;
			this.name = name;
			this.priceChips = priceChips;
			this.priceDiamonds = priceDiamonds;
			this.owner = owner;
		}

		public override IEnumerator<WWW> GetEnumerator()
		{
			return new Enumerator(imageId, category, name, priceChips, priceDiamonds, owner);
		}

		[Serializable]
		internal sealed class Enumerator : GenericGeneratorEnumerator<WWW>, IEnumerator
		{
			internal string url;

			internal WWW request;

			internal byte[] imageBytes;

			internal string filePath;

			internal string imageId;

			internal string category;

			internal string name;

			internal int priceChips;

			internal int priceDiamonds;

			internal scenePoker owner;

			public Enumerator(string imageId, string category, string name, int priceChips, int priceDiamonds, scenePoker owner)
			{
				this.imageId = imageId;
				this.category = category;
				this.name = name;
				this.priceChips = priceChips;
				this.priceDiamonds = priceDiamonds;
				this.owner = owner;
			}

			public override bool MoveNext()
			{
				switch (_state)
				{
					case 1:
						return false;
					case 2:
						// The response body is base64 text, decoded here to the PNG bytes.
						imageBytes = Convert.FromBase64String(request.text);
						// The gifts folder must already exist, because WriteAllBytes does not
						// create folders. The same id overwrites the earlier file; a failed download
						// writes nothing and leaves it as it was.
						filePath = Path.Combine(Application.persistentDataPath + "/gifts", imageId + ".png");
						if (string.IsNullOrEmpty(request.error))
							File.WriteAllBytes(filePath, imageBytes);
						// loadGiftImages runs whether or not the download failed.
						owner.loadGiftImages(imageId, category, name, priceChips, priceDiamonds);
						YieldDefault(1);
						return false;
					default:
						// The URL is the stored server base, gift_download.php with the image id,
						// and the stored key.
						url = PlayerPrefs.GetString("server") + "gift_download.php?id=" + imageId + "&key=" + PlayerPrefs.GetString("key");
						request = new WWW(url);
						return Yield(2, request);
				}
			}
		}
	}

	/// <summary>
	/// Waits 1.5 seconds, then repositions the drinks, foods and emojis grids and runs
	/// initTableGifts.
	/// </summary>
	[Serializable]
	internal sealed class GiftGridRoutine : GenericGenerator<WaitForSeconds>
	{
		internal scenePoker owner;

		public GiftGridRoutine(scenePoker owner)
		{
			this.owner = owner;
		}

		public override IEnumerator<WaitForSeconds> GetEnumerator()
		{
			return new Enumerator(owner);
		}

		[Serializable]
		internal sealed class Enumerator : GenericGeneratorEnumerator<WaitForSeconds>, IEnumerator
		{
			internal scenePoker owner;

			public Enumerator(scenePoker owner)
			{
				this.owner = owner;
			}

			public override bool MoveNext()
			{
				switch (_state)
				{
					case 1:
						return false;
					case 2:
						((UIGrid)GameObject.Find("wdgGift/pnlGift/drinksList/drinksGrid").GetComponent(typeof(UIGrid))).Reposition();
						((UIGrid)GameObject.Find("wdgGift/pnlGift/foodsList/foodsGrid").GetComponent(typeof(UIGrid))).Reposition();
						((UIGrid)GameObject.Find("wdgGift/pnlGift/emojisList/emojisGrid").GetComponent(typeof(UIGrid))).Reposition();
						owner.initTableGifts();
						YieldDefault(1);
						return false;
					default:
						// The 1.5 second wait comes before any grid is laid out.
						return Yield(2, new WaitForSeconds(1.5f));
				}
			}
		}
	}
}

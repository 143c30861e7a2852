/*
 * Offers three choices, medals, top scores and local highscores, opens the matching dialog for the
 * picked row, and closes itself on cancel. In trial mode the two score options show a full-version
 * teaser instead. The first time top scores are requested, a static flag on TopScoresDialog is
 * set. An info dialog may then be shown, depending on whether there is a signed-in profile,
 * whether it is signed in to Live and whether it may use online sessions, and its proceed action
 * opens the top scores.
 */
using Microsoft.Xna.Framework.GamerServices;
using GameLib;
using GameLib.UI;
using Kuchibi;
using Kuchibi.UI;

namespace Kuchibi.UI
{
	/// <summary>Dialog that displays 3 options, 1, medals, 2 top scores, 3 highscores.</summary>
	public class HighscoresAndMedalsDialog : Dialog
	{
		//--------------------------------------------------------------------------
		/// <summary>
		/// Creates a new instance of this class.
		/// </summary>
		//--------------------------------------------------------------------------
		public HighscoresAndMedalsDialog(KuchibiGame myGame) : base(false, myGame)
		{
			setTitle(Properties.Resources.highscoresAndMedalsDialog_title);

			setChoices(new string[]
			{
				Properties.Resources.highscoresAndMedalsDialog_msg_medals,
				Properties.Resources.highscoresAndMedalsDialog_msg_topscores,
				Properties.Resources.highscoresAndMedalsDialog_msg_highscores,
			});
			
			setAandBButtonOptions(
				Properties.Resources.msg_select,
				Properties.Resources.msg_back,
				20, 50);

			calcBoundsAndPositions();
		}


		//--------------------------------------------------------------------------
		protected override void dialogClosed(int selectedIndex)
		{
			// The index is the chosen row in the setChoices order, so reordering the choices means
			// renumbering these cases; B or Start (-1) reaches the cancel branch.
			switch (selectedIndex)
			{
				case 0:
					mMyGame.Dialogs.showDialog(new MedalsDialog(mMyGame));
					break;

				case 1:
					handleDisplayTopScores();
					break;

				case 2:
					handleDisplayLocalHighscores();
					break;

				//cancel dialog
				default:
					mMyGame.Dialogs.hideCurrentDialog();
					break;
			}
		}


		//--------------------------------------------------------------------------
		private void handleDisplayTopScores()
		{
			// The trial check comes first, so a trial player never sets the intro flag and will
			// still get the intro message after unlocking.
			if(Guide.IsTrialMode)
			{
				mMyGame.Dialogs.showDialog(new FullVersionTeaserDialog(
					Properties.Resources.fullVersionTeaserDialog_msg_introNoTopscores,
					Properties.Resources.fullVersionTeaserDialog_msg_unlockNowIntro, 
					Properties.Resources.msg_back,
					mMyGame,
					null));
			}
			else
			{
				if(TopScoresDialog.sIntroMessageWasDisplayed)
				{
					mMyGame.Dialogs.showDialog(new TopScoresDialog(mMyGame));
				}
				else
				{
					// The flag is set before any dialog is shown and is static, so the intro
					// appears at most once across all instances, even if its proceed action never
					// runs.
					TopScoresDialog.sIntroMessageWasDisplayed = true;

					SignedInGamer player = mMyGame.GameInitComponent.Player;
					// Checks run in order: no profile, then a profile not on Live, then one
					// without the online-session privilege. Each shows its own message with the
					// same proceed action, which opens TopScoresDialog.
					if(player == null)
					{
						mMyGame.Dialogs.showDialog(new KuchibiConfirmDialog(
							Properties.Resources.topscoresDialogInfoMessage_title_noProfile,
							Properties.Resources.topscoresDialogInfoMessage_msg_noProfile,
							900,
							Properties.Resources.topscoresDialogInfoMessage_msg_proceed,
							true, 
							mMyGame,
							delegate
							{
								mMyGame.Dialogs.showDialog(new TopScoresDialog(mMyGame));
							}));
					}
					else if(!player.IsSignedInToLive)
					{
						mMyGame.Dialogs.showDialog(new KuchibiConfirmDialog(
							Properties.Resources.topscoresDialogInfoMessage_title_nonLiveProfile,
							Properties.Resources.topscoresDialogInfoMessage_msg_nonLiveProfile,
							900,
							Properties.Resources.topscoresDialogInfoMessage_msg_proceed,
							true, 
							mMyGame,
							delegate
							{
								mMyGame.Dialogs.showDialog(new TopScoresDialog(mMyGame));
							}));
					}
					else if(!player.Privileges.AllowOnlineSessions)
					{
						mMyGame.Dialogs.showDialog(new KuchibiConfirmDialog(
							Properties.Resources.topscoresDialogInfoMessage_title_silverProfile,
							Properties.Resources.topscoresDialogInfoMessage_msg_silverProfile,
							900,
							Properties.Resources.topscoresDialogInfoMessage_msg_proceed,
							true, 
							mMyGame,
							delegate
							{
								mMyGame.Dialogs.showDialog(new TopScoresDialog(mMyGame));
							}));
					}
					else
					{
						// A profile that passes every check skips the info message and opens the
						// top scores directly.
						mMyGame.Dialogs.showDialog(new TopScoresDialog(mMyGame));
					}
				}
			}
		}


		//--------------------------------------------------------------------------
		private void handleDisplayLocalHighscores()
		{
			// Local highscores need no profile checks, only the trial test.
			if(Guide.IsTrialMode)
			{
				mMyGame.Dialogs.showDialog(new FullVersionTeaserDialog(
					Properties.Resources.fullVersionTeaserDialog_msg_introNoHighscores,
					Properties.Resources.fullVersionTeaserDialog_msg_unlockNowIntro, 
					Properties.Resources.msg_back,
					mMyGame,
					null));
			}
			else
			{
				mMyGame.Dialogs.showDialog(new HighscoresDialog(mMyGame));
			}
		}
	}
}

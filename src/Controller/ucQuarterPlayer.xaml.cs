/*
 * Shows four camera feeds in a two-by-two grid and rotates which player shows which camera. Player
 * must run before ChangePlay, because the Players list starts as four null entries. ChangePlay
 * shifts the players and their quadrant margins one slot, then plays the new camera on the slot
 * that wrapped around.
 */
using AiVideoSystem.ViewModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace AiVideoSystem.Controller
{
    public partial class ucQuarterPlayer : UserControl
    {
        private int Direction = 0;
        private int Current = 0;

        List<ucPlayer> Players = new List<ucPlayer>(new ucPlayer[4]);
        /// <summary>
        /// Quadrant margins for a 1920x1080 area. Slot 0 is top-left (right 960, bottom 540), slot
        /// 1 top-right, slot 2 bottom-left and slot 3 bottom-right.
        /// </summary>
        List<Thickness> margins = new List<Thickness>()
        {
            new Thickness(0, 0, 960,540),
            new Thickness(960, 0, 0,540),
            new Thickness(0, 540, 960,0),
            new Thickness(960, 540, 0,0)
        };

        public ucQuarterPlayer()
        {
            InitializeComponent();
        }

        public void Player(int _direction, Camera camera1, Camera camera2, Camera camera3, Camera camera4)
        {
            Players[0] = ucPlayer1;
            Players[1] = ucPlayer2;
            // The fourth and third controls are swapped here, so camera3 plays on ucPlayer4 and
            // camera4 on ucPlayer3.
            Players[2] = ucPlayer4;
            Players[3] = ucPlayer3;
            Players[0].Play(camera1);
            Players[1].Play(camera2);
            Players[2].Play(camera3);
            Players[3].Play(camera4);

            Current = 0;
            Direction = _direction;
        }

        public void ChangePlay(int _direction, Camera camera)
        {
            Direction = _direction;
            // With direction 1, each entry moves up one index and the old slot 3 wraps to slot 0
            // and takes the new camera. With direction 2 they move the other way and the old slot
            // 0 wraps to slot 3. Any other value only updates Direction.
            if(Direction == 1)
            {
                var temp = Players[3];
                var tempMargin = margins[3];
                Players[3] = Players[2];
                margins[3] = margins[2];
                Players[2] = Players[1];
                margins[2] = margins[1];
                Players[1] = Players[0];
                margins[1] = margins[0];
                Players[0] = temp;
                margins[0] = tempMargin;
                Players[0].Play(camera);
            }
            else if(Direction == 2)
            {
                var temp = Players[0];
                var tempMargin = margins[0];
                Players[0] = Players[1];
                margins[0] = margins[1];
                Players[1] = Players[2];
                margins[1] = margins[2];
                Players[2] = Players[3];
                margins[2] = margins[3];
                Players[3] = temp;
                margins[3] = tempMargin;
                Players[3].Play(camera);
            }
        }
    }
}

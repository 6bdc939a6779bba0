/*
 * A picture box that adds itself, hidden, to a parent control and holds a child image box.
 * SetImage places a bitmap at the child's origin and resizes both boxes to match it. The anchor
 * properties give edge, corner and centre points in the parent's coordinates. They are computed
 * from the current bounds, so they follow any move or resize.
 */
using System.Drawing;
using System.Windows.Forms;
using CCWin.SkinControl;

namespace PririRo.View
{
  /// <summary>
  /// 用来填充节点移动时 相对的背景
  /// </summary>
  internal class NodeMoveHelpControl : PictureBox
  {
    internal SkinPictureBox TargetNodeImage;

    internal NodeMoveHelpControl(Control parent)
    {

      // Nothing in the constructor shows the box, and the child image stays hidden until SetImage
      // runs.
      this.Hide();
      //添加到页面
      parent.Controls.Add(this);
      this.Parent = parent;

      TargetNodeImage = new SkinPictureBox();
      TargetNodeImage.Hide();
      this.Controls.Add(TargetNodeImage);
      TargetNodeImage.Parent = this;
    }

    internal void SetImage(Bitmap bmp)
    {
      // A null bitmap leaves the image, size and visibility unchanged.
      if (bmp == null) return;

      TargetNodeImage.BackgroundImage = bmp;

      TargetNodeImage.Size = bmp.Size;
      TargetNodeImage.BackgroundImageLayout = ImageLayout.Center;

      TargetNodeImage.Location = new Point(0, 0);

      // The box takes the bitmap's size so that the anchor points line up with the image's edges.
      this.Width = bmp.Width;
      this.Height = bmp.Height;

      TargetNodeImage.Show();
    }

    internal Point LeftAnchorPoint
    {
      get
      {
        // Halves use integer division, so Top 10 and Height 25 give y = 10 + 12 = 22.
        return new Point(
          Left,
          Top + Height / 2);
      }
    }

    internal Point TopAnchorPoint
    {
      get
      {
        return new Point(
          Left + Width / 2,
          Top);
      }
    }

    internal Point RightAnchorPoint
    {
      get
      {
        return new Point(
          Right,
          Top + Height / 2);
      }
    }

    internal Point BottomAnchorPoint
    {
      get
      {
        return new Point(
          Left + Width / 2,
          Bottom);
      }
    }

    internal Point LeftTopAnchorPoint
    {
      get
      {
        return new Point(
          Left,
          Top);
      }
    }

    internal Point RightTopAnchorPoint
    {
      get
      {
        return new Point(
          Right,
          Top);
      }
    }

    internal Point LeftBottomAnchorPoint
    {
      get
      {
        return new Point(Left, Bottom);
      }
    }

    internal Point RightBottomAnchorPoint
    {
      get
      {
        return new Point(Right, Bottom);
      }
    }
    internal Point CenterPoint
    {
      get
      {
        return new Point(
          Left + Width / 2,
          Top + Height / 2);
      }
    }

  }
}

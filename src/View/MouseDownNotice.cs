/*
 * Lets a node control react to mouse-down notifications. On every press it closes the page's code
 * form if the click landed outside that form. If the notification has a target and the node is
 * being edited, editing ends when the click falls outside the node. Whether or not editing ended,
 * a root node then passes its content to the map name, empty text falls back to default content,
 * and the node model is saved on a background thread.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PririRo.View
{
  internal class MouseDownNotice : Notifier
  {
    MMNormalNode _nodeControl;
    public MouseDownNotice(MMNormalNode node)
    {
      this._nodeControl = node;
    }

    internal MMNormalNode NodeControl
    {
      get { return _nodeControl; }
      set { _nodeControl = value; }
    }

    [Subscribe(NotifierSendType.MouseDown)]
    void OnReceiveMouseDownNotice(Notification note)
    {
      try
      {
        if (_nodeControl != null)
        {
          var codeForm = _nodeControl.ParentPage.Target.CodeForm;
          if (codeForm != null && !codeForm.IsDisposed && !codeForm.Bounds.Contains(Control.MousePosition)) {
            codeForm.Close();
          }
        }

        if (note.Target == null)
          return;

        if (!NodeControl.Editing)
          return;

        if (_nodeControl != null)
        {
          // The node's location is relative to its parent, so it is converted to screen
          // coordinates before being compared with Control.MousePosition.
          var point = _nodeControl.Parent.PointToScreen(_nodeControl.Location);
          var bounds = new Rectangle(point, _nodeControl.Size);
          if (!bounds.Contains(Control.MousePosition))
          {
            _nodeControl.Editing = false;
          }

          if (_nodeControl.Level == 0)
          {
            _nodeControl.ParentPage.UpdateMapModelName(_nodeControl.GetContent());
          }

          if (string.IsNullOrEmpty(_nodeControl.TextBox.Text))
          {
            _nodeControl.SetNodeDefContent();
          }

          _nodeControl.NodeModel.RunActionInBackgroundThread(() =>
          {
            _nodeControl.NodeModel.SaveToDataBase();
          });
        }
      }
      catch (System.Exception)
      {

      }
    }
  }
}

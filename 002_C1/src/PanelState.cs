/// <summary>
/// Flag-backed panel state bound to a host. The constructor stretches both alignments and copies
/// the host's Enabled and ContentVisible into flags. IsOpen and IsParticipating go on only when
/// UpdateFlag returns true. IsOpen updates activation and, while connected, raises a state change
/// and invalidates the host's content. IsParticipating detaches when cleared, updates the
/// connection, and when set asks the host to lay out its content again.
/// </summary>
internal class PanelState : PanelStateBase
{
    internal PanelState(DirectRenderHost parent)
      : base()
    {
      ClearFlags(24U);
      HorizontalAlignment = Alignment.Stretch;
      VerticalAlignment = Alignment.Stretch;
      UpdateFlag(98304U, parent.Enabled);
      UpdateFlag(12288U, parent.ContentVisible);
      SetHost(parent);
    }

    public override bool IsOpen
    {
      get
      {
        return HasFlags(32768U);
      }
      set
      {
        if (!UpdateFlag(32768U, value))
          return;
        SetActivated(value);
        if (!IsConnected)
          return;
        OnStateChanged();
        this.Host.InvalidateContent();
      }
    }

    public override bool IsParticipating
    {
      get
      {
        return HasFlags(4096U);
      }
      set
      {
        if (!UpdateFlag(4096U, value))
          return;
        if (!value)
          Detach();
        SetConnected(value);
        if (!value)
          return;
        SetFlags(2U);
        this.Host.UpdateContentLayout(true);
      }
    }
}

using System;

public partial class userControls_add_item : mohaseb.ControlBase
{
}

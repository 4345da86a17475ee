using System;

public partial class userControls_add_curr_price : mohaseb.ControlBase
{
}

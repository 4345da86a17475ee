using System;

public partial class userControls_add_cash_account : mohaseb.ControlBase
{
}

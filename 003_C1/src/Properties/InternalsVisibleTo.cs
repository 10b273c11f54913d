[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("C1.Win.InputPanel")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("C1.Win.FlexGrid.BandedView")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("C1.Win.Input.MultiColumnCombo")]

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("C1.Win.InputPanel")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("C1.Win.FlexGrid.BandedView")]
<<<<<<< HEAD
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("C1.Win.RulesManager")]
=======
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("C1.Win.Input.MultiColumnCombo")]
>>>>>>> main

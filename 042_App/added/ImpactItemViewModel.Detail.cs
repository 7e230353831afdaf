using App.Views;
using GalroVik.RUI.Vue;

/// <summary>The detail window of an impact or dependency line, open while the line has items to show.</summary>
internal sealed partial class ImpactItemViewModel
{
    private bool CanOuvrirDetail() => IsDetailPossible;

    internal DiagramViewModel GetPageConcernee() => m_pageConcernee;

    private void OuvrirDetail()
    {
        var detail = new ImpactDependanceViewModel(this);
        WindowManager.ShowWindow(new ComboTabWindow(detail), detail, true, true);
    }
}

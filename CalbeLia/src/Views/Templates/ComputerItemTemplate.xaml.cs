/*
 * Code-behind for a reusable view that builds its compiled XAML and adds a bindable ParentContext
 * object, separate from its own BindingContext.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CalbeLia.Models;

namespace CalbeLia.Views.Templates
{
  [XamlCompilation( XamlCompilationOptions.Compile )]
  public partial class ComputerItemTemplate : ContentView
  {
    public ComputerItemTemplate()
    {
      // Builds the XAML-defined children, so it must run before they are used.
      InitializeComponent();
    }

    /// <summary>
    /// Defaults to null and binds one way, so the view never writes back to its source.
    /// </summary>
    public static readonly BindableProperty ParentContextProperty =
        BindableProperty.Create( "ParentContext", typeof( Object ),
            typeof( ComputerItemTemplate ), defaultValue: null,
            defaultBindingMode: BindingMode.OneWay );

    public object ParentContext
    {
      get { return GetValue( ParentContextProperty ); }
      set { SetValue( ParentContextProperty, value ); }
    }
  }
}

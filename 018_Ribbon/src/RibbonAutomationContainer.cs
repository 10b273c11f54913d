/*
 * Exposes a C1Ribbon to UI Automation as a pane that is its own fragment root, and builds UIA
 * wrappers for ribbon items. FindContainer finds the UIA container owned by the ribbon an item
 * belongs to, or by a hosting status bar. FindItem then looks an object up in that container's
 * cache. CreateItems walks ribbon items, flattening nested item containers and mapping each
 * recognized type to a UIA wrapper in one shared list. The two CreateItemsFrom helpers adapt
 * collections and element lists to that walk.
 */
using C1.Win.Accessibility;
using C1.Win.Accessibility.Items;
using C1.Win.Ribbon;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using System.Windows;
using C1.Framework;
using System.Collections;

/// <summary>
/// Provides accessibility support for <see cref="C1.Win.Ribbon.C1Ribbon"/>.
/// </summary>
internal class RibbonAutomationContainer : UiaItemContainer {
  /// <summary>
  /// Typed reference to the ribbon, used for its window handle and screen bounds; checked for null
  /// and disposal before the handle is read.
  /// </summary>
  private C1.Win.Ribbon.C1Ribbon _ownerControl;

  #region Constructor
  /// <summary>
  /// The first base argument, which CreateItems fills with the owning container for child items, is
  /// null here, so this container has no parent and acts as the root.
  /// </summary>
  internal RibbonAutomationContainer(C1.Win.Ribbon.C1Ribbon ribbon) : base(null, ribbon, ribbon, ribbon, null, null, null) {
    _ownerControl = ribbon;
  }
  #endregion

  #region UIA properties
  /// <summary>
  /// The UIA control type of the ribbon.
  /// </summary>
  protected override int UiaControlType => ControlType.Pane.Id;
  /// <summary>
  /// <see cref="System.Windows.Automation.Provider.IRawElementProviderFragmentRoot.FragmentRoot"/>
  /// </summary>
  public override IRawElementProviderFragmentRoot FragmentRoot => this;
  /// <summary>
  /// <see cref="C1.Win.Accessibility.UiaItemContainer.HostRawElementProvider"/>
  /// </summary>
  public override IRawElementProviderSimple HostRawElementProvider {
    get {
      // A disposed or missing ribbon has no usable window, so no host provider is returned.
      if (_ownerControl == null || _ownerControl.IsDisposed) {
        return null;
      }
      // Reading Control.Handle creates the window handle if it does not exist yet, so the host
      // provider is built from a live handle.
      var handle = _ownerControl.Handle;
      return AutomationInteropProvider.HostProviderFromHandle(handle);
    }
  }
  /// <summary>
  /// <see cref="System.Windows.Automation.Provider.IRawElementProviderSimple.GetRuntimeId()" />
  /// </summary>
  /// <returns>
  /// A runtime ID.
  /// </returns>
  public override int[] GetRuntimeId() {
    // Returns a new one-element array holding the same fixed value on every call, not an ID
    // derived from the ribbon instance.
    return new[] { 3 };
  }
  /// <summary>
  /// <see cref="System.Windows.Automation.Provider.IRawElementProviderSimple.GetPropertyValue(int)"/>
  /// </summary>
  /// <param name="propertyId">Property ID.</param>
  /// <returns></returns>
  public override object GetPropertyValue(int propertyId) {
    // Only the item-type property is answered here, with the TabItem control type ID; every other
    // property falls through to the base implementation.
    if (propertyId == AutomationElementIdentifiers.ItemTypeProperty.Id) {
      return ControlType.TabItem.Id;
    }
    return base.GetPropertyValue(propertyId);
  }
  /// <summary>
  /// <see cref="C1.Win.Accessibility.UiaItemContainer.BoundingRectangle"/>
  /// </summary>
  public override Rect BoundingRectangle => RootControl == null ? Rect.Empty : 
    _ownerControl.RectangleToScreen(_ownerControl.Bounds).ToRect();
  #endregion

  #region Methods
  /// <summary>
  /// Returns null if either argument is null or no owning container is found; otherwise the lookup
  /// goes to that container's cache.
  /// </summary>
  internal static UiaItem FindItem(C1.Win.Ribbon.IRibbonItem ribbonItem, object item) {
    if (ribbonItem == null || item == null) {
      return null;
    }
    var rootsContainer = FindContainer(ribbonItem);
    // cache is not initialized
    return rootsContainer?.FindUiaItemInCache(item);
  }
  /// <summary>
  /// Checks three sources in order and returns the first non-null container: the ribbon itself, the
  /// ribbon of a ribbon item, then a status bar acting as the item's ribbon control; anything else
  /// yields null.
  /// </summary>
  internal static UiaItemContainer FindContainer(C1.Win.Ribbon.IRibbonItem ribbonItem) {
    if (ribbonItem == null) {
      return null;
    }
    var ribbonRoot = ribbonItem as C1.Win.Ribbon.C1Ribbon;
    if (ribbonRoot?.OwnedUiaItem != null) {
      return ribbonRoot.OwnedUiaItem;
    }
    var ribbonElement = ribbonItem as RibbonItem;
    if (ribbonElement != null && ribbonElement.Ribbon != null && ribbonElement.Ribbon.OwnedUiaItem != null) {
      return ribbonElement.Ribbon.OwnedUiaItem;
    }
    // Reached only when the earlier checks found no container; a RibbonControl that is not a
    // C1StatusBar yields null.
    if (ribbonElement != null && ribbonElement.RibbonControl != null) {
      // generic case for external status bar
      var statusBar = ribbonElement.RibbonControl as C1StatusBar;
      if (statusBar != null) {
        if (statusBar.OwnedUiaItem != null) {
          return statusBar.OwnedUiaItem;
        }
      }
    }
    return null;
  }
  /// <summary>
  /// Appends to the caller's list when one is given, so recursive calls and the helpers below all
  /// fill a single flat list, which is also returned.
  /// </summary>
  internal static List<UiaItem> CreateItems(UiaItemContainer container, IEnumerable<RibbonItem> ribbonCollection, List<UiaItem> children = null) {
    if (children == null) {
      children = new List<UiaItem>();
    }
    // The first type test that succeeds decides the wrapper, so where one of these types derives
    // from another, its earlier position wins; children matching no test, null entries included,
    // add nothing.
    foreach (var child in ribbonCollection) {
      var containerChild = child as RibbonItemContainer;
      // Nested containers add no wrapper of their own; their items are walked recursively into the
      // same list, flattening the hierarchy.
      if (containerChild != null) {
        CreateItemsFromCollection(container, containerChild.Items, children);
        continue;
      }
      UiaItem uiaItem = null;
      var ribbonComboBox = child as RibbonComboBox;
      if (ribbonComboBox != null) {
        uiaItem = new UiaComboBox(container, ribbonComboBox.ComboBoxElement, ribbonComboBox, ribbonComboBox, ribbonComboBox, null, null, ribbonComboBox);
      } else {
        var ribbonTextBox = child as RibbonTextBox;
        if (ribbonTextBox != null) {
          // Text boxes, menus and list items are added to the list directly, while the other
          // branches set uiaItem and are added after the chain.
          children.Add(new UiaGroup(container, ribbonTextBox.XRibbonElement, ribbonTextBox, null, null, ribbonTextBox));
        } else {
          var ribbonMenuItem = child as RibbonMenu;
          if (ribbonMenuItem != null) {
            children.Add(new UiaMenuItem(container, ribbonMenuItem.XRibbonMenu, null, ribbonMenuItem,
              null, null, null, null, null, null, ribbonMenuItem));
          } else {
            var ribbonListItem = child as RibbonListItem;
            if (ribbonListItem != null) {
              children.Add(new UiaListItem(container, ribbonListItem.ListElement, ribbonListItem, ribbonListItem, null, ribbonListItem, null, null, ribbonListItem));
            } else {
              var ribbonPageReal = child as BackstageViewTab;
              if (ribbonPageReal != null) {
                uiaItem = new UiaToggleButton(container, ribbonPageReal.TabElement, ribbonPageReal, null, null, ribbonPageReal);
              } else {
                var ribbonGallery = child as RibbonGallery;
                if (ribbonGallery != null) {
                  uiaItem = new UiaGroup(container, ribbonGallery.XRibbonGallery, ribbonGallery, null, null, ribbonGallery);
                } else {
                  var ribbonGalleryItem = child as RibbonGalleryItem;
                  if (ribbonGalleryItem != null) {
                    uiaItem = new UiaListItem(container, ribbonGalleryItem.XGalleryItem, ribbonGalleryItem, null, ribbonGalleryItem, ribbonGalleryItem, null, null, ribbonGalleryItem);
                  } else {
                    var ribbonDatePicker = child as RibbonDatePicker;
                    if (ribbonDatePicker != null) {
                      // A date picker with a null or empty Name gets "Calendar" as this argument
                      // instead.
                      uiaItem = new UiaComboBox(container, ribbonDatePicker.DatePickerElement, ribbonDatePicker, ribbonDatePicker, ribbonDatePicker,
                        !string.IsNullOrEmpty(ribbonDatePicker.Name) ? ribbonDatePicker.Name : "Calendar", null, ribbonDatePicker);
                    } else {
                      var ribbonLabel = child as RibbonLabel;
                      if (ribbonLabel != null) {
                        uiaItem = new UiaText(container, ribbonLabel.XRibbonElement, null, null, ribbonLabel);
                      } else {
                        var ribbonNumericBox = child as RibbonNumericBox;
                        if (ribbonNumericBox != null) {
                          // Uses Label when non-empty and falls back to Name, e.g. Label "" with
                          // Name "spin1" passes "spin1".
                          uiaItem = new UiaSpinner(container, ribbonNumericBox.NumericBoxElement, ribbonNumericBox, ribbonNumericBox,
                            string.IsNullOrEmpty(ribbonNumericBox.Label)? ribbonNumericBox.Name : ribbonNumericBox.Label, null, ribbonNumericBox);
                        } else {
                          var ribbonSplitButton = child as RibbonSplitButton;
                          if (ribbonSplitButton != null) {
                            uiaItem = new UiaSplitButton(container, ribbonSplitButton.XRibbonSplitButton, ribbonSplitButton, ribbonSplitButton,
                              null, null, ribbonSplitButton);
                          } else {
                            var toggleButton = child as RibbonToggleButton;
                            if (toggleButton != null) {
                              uiaItem = new UiaToggleButton(container, toggleButton.ToggleButtonElement, toggleButton,
                                null, null, toggleButton);
                            } else {
                              var checkBox = child as RibbonCheckBox;
                              if (checkBox != null) {
                                uiaItem = new UiaCheckBox(container, checkBox.XRibbonElement, checkBox,
                                  null, null, checkBox);
                              } else {
                                var button = child as RibbonButton;
                                if (button != null) {
                                  uiaItem = new UiaButton(container, button.XRibbonButton, button, null, null, button);
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
      // Add new UiaItem to collection
      if(uiaItem != null) {
        // Set only by branches that did not add their wrapper themselves, so nothing is added
        // twice.
        children.Add(uiaItem);
      }
    }
    return children;
  }
  internal static List<UiaItem> CreateItemsFromCollection(UiaItemContainer container, RibbonItemCollectionBase items, List<UiaItem> children = null) {
    // Cast throws InvalidCastException if an entry is not a RibbonItem.
    return CreateItems(container, items.Cast<RibbonItem>(), children);
  }

  internal static List<UiaItem> CreateItemsFromElements(UiaItemContainer container, ElementList elements, List<UiaItem> children = null) {
    // Each element must be an XRibbonElement, or the cast throws; its RibbonItem may be null,
    // which CreateItems then skips.
    return RibbonAutomationContainer.CreateItems(container, ((IEnumerable) elements).Cast<XRibbonElement>().Select(x => (RibbonItem)x.RibbonItem), children);
  }
  #endregion
}

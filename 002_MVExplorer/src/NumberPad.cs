/*
 * Declares the delegate that passes a pressed pad key as text.
 */
namespace MVExplorer {
    public delegate void NumClickEventHandler(object sender, string number);
}

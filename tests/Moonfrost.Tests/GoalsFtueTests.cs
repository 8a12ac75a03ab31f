/*
 * Tests InfographicPageSelector on an object tree built by hand. TwoPages creates two pages, a
 * page-dot template and prev, next and close objects, and fills the selector's private fields
 * through reflection, with no services involved. The test then checks which pages and buttons are
 * active after the first setup and after each step forward and back.
 */
using System;
using System.Reflection;
using Moonfrost.UI.Screens.Infographic;
using UnityEngine;
using Xunit;

namespace Moonfrost.Tests
{
    [Collection("ServiceLocator")]
    public sealed class GoalsFtueTests
    {
        /// <summary>
        /// Looks only at the object's own type. A missing field makes GetField return null, and
        /// SetValue then throws NullReferenceException.
        /// </summary>
        private static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

        /// <summary>
        /// Passing false to SetParent keeps the child's local transform as created rather than
        /// keeping its world position.
        /// </summary>
        private static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        // An infographic with two pages, as the FTUE config's infographic screen holds them.
        private static (InfographicPageSelector selector, GameObject[] pages, GameObject prev, GameObject next, GameObject close) TwoPages()
        {
            var root = new GameObject("Infographic");
            var selector = root.AddComponent<InfographicPageSelector>();
            var pages = new[] { Child(root, "Page1"), Child(root, "Page2") };
            // InfographicContent is a private nested type, so the array is created with
            // Array.CreateInstance and each element's public Title and ContentPanel fields are set
            // through reflection.
            Type contentType = typeof(InfographicPageSelector).GetNestedType("InfographicContent", BindingFlags.NonPublic);
            Array contents = Array.CreateInstance(contentType, pages.Length);
            for (int i = 0; i < pages.Length; i++)
            {
                object content = Activator.CreateInstance(contentType);
                contentType.GetField("Title").SetValue(content, "Page " + (i + 1));
                contentType.GetField("ContentPanel").SetValue(content, pages[i]);
                contents.SetValue(content, i);
            }
            // The dot template gets On and Off children for the selected and unselected states.
            GameObject template = Child(root, "PageDot");
            var selection = template.AddComponent<InfographicPageSelection>();
            Set(selection, "_selectedObject", Child(template, "On"));
            Set(selection, "_unselectedObject", Child(template, "Off"));
            GameObject prev = Child(root, "Prev"), next = Child(root, "Next"), close = Child(root, "Close");
            Set(selector, "_contentCollection", contents);
            Set(selector, "_pageSelectionContainer", Child(root, "Dots").transform);
            Set(selector, "_pageSelectionTemplate", selection);
            Set(selector, "_prevPageButton", prev);
            Set(selector, "_nextPageButton", next);
            Set(selector, "_closeButton", close);
            return (selector, pages, prev, next, close);
        }

        [Fact]
        public void InfographicPagesStepForwardAndBackAndTheFirstViewingClosesOnlyFromTheLastPage()
        {
            var (selector, pages, prev, next, close) = TwoPages();

            // With showCloseButton false, close is hidden on the first page; the only way forward
            // is Next.
            selector.SetupPageSelection(showCloseButton: false);
            Assert.True(pages[0].activeSelf);
            Assert.False(pages[1].activeSelf);
            Assert.False(prev.activeSelf);
            Assert.True(next.activeSelf);
            Assert.False(close.activeSelf);

            // On the last page Next hides and Close appears, even though setup passed
            // showCloseButton false.
            selector.GoToNextPage();
            Assert.True(pages[1].activeSelf);
            Assert.False(pages[0].activeSelf);
            Assert.False(next.activeSelf);
            Assert.True(close.activeSelf);

            // Next on the last page leaves that page shown.
            selector.GoToNextPage();
            Assert.True(pages[1].activeSelf);

            selector.GoToPrevPage();
            Assert.True(pages[0].activeSelf);
            Assert.True(prev.activeSelf == false && next.activeSelf);
        }
    }
}

/*
 * Analytics calls: app init, resume and pause, customer and dimension settings, screen tags, and
 * named events whose attributes may be left null.
 */
using System.Collections.Generic;

public interface iLocalyticsUnity
{
    void Init();
    void AppResume();
    void AppPause();
    void SetCustomDimension(int dimension, string value);
    void SetIdentifier(string identifier, string value);
    void SetCustomerId(string id);
    void SetCustomerFirstName(string value);
    void SetCustomerLastName(string value);
    void SetCustomerFullName(string value);
    void SetCustomerEmail(string value);
    void TagScreen(string value);
    void TagEvent(string eventName, Dictionary<string, string> attributes = null);
}

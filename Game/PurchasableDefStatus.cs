/*
 * Serializable store statuses from Normal 10 to Endangered 60; None is 0.
 */
using System;

[Serializable]
public enum PurchasableDefStatus
{
    None = 0,
    Normal = 10,
    New = 20,
    OnSale = 30,
    Clearance = 40,
    Dev = 50,
    Endangered = 60
}

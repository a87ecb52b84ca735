public enum PickupType { Hypno, Weapon }
